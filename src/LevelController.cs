/*
 * Runs the golem waves that follow the fire bowl ritual. Update polls the fire bowls: the first
 * burning bowl starts a looping tension sound and the boss glow, and once all of them burn it
 * disables itself and starts LevelOneCoroutine. Level one chains into LevelTwoCoroutine, which
 * sets the static levelFinished and reloads scene 0, so Start on the reloaded scene shows
 * confetti. LevelThreeCoroutine likewise chains into levels four and five. Each wave calls the
 * inherited spawn coroutines, which call back into chooseSpawnComponent and getRandomDirection
 * here. Each level also changes secondsToWait and numberOfGolems in place, so later waves build on
 * earlier ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController : SpawnScript{
    /// <summary>
    /// Assigned in Start; Player uses it to stop every wave coroutine when the player dies.
    /// </summary>
    public static LevelController Inst {
        get;
        private set; 
    }


    /// <summary>
    /// The delay between spawn steps; waves lower it as they run, then restore it or offset it from
    /// originalSecondsToWait.
    /// </summary>
    [Range(4.0f, 10.0f)]
    public float secondsToWait = 5.0f;
    /// <summary>
    /// Static, so it keeps its value across the scene reloads that end a run.
    /// </summary>
    public static bool levelFinished;

    // Original "difficulty" values for next level
    private float originalSecondsToWait;
    /// <summary>
    /// Both original values are captured at the start of LevelOneCoroutine; levels three to five
    /// derive their delay and golem speed from them.
    /// </summary>
    private int originalGolemSpeed;

    private int direction;

    void Start(){
        Inst = this;
        // If this playthrough is done:
        if (levelFinished)
        {
            confetti.SetActive(true);
        }else{ 
            confetti.SetActive(false);
        }
    }

    public InteractableObjects.FireBowl[] fireBowlTriggers;
    public bool tensionSoundOn = false;
    public MelonlordGlow glow;
    public GameObject confetti;
    void Update(){
        // Check if the triggers have been activated
        int burningCount = fireBowlTriggers.Count(fb => fb.Burning);
        if (burningCount > 0)
        {
            // The tension build has started.
            if (!tensionSoundOn)
            {
                Sounds.SoundManager.Play("melonlord_glow", new Sounds.SoundOptions{loop = true, mixerGroupName="Music"});
                tensionSoundOn = true;

                // start glowing lvl boss body
                glow.StartCoroutine(glow.StartGlow());
            }
            
            if (burningCount == fireBowlTriggers.Length){
                // Disabling the component stops Update, so the sequence starts only once;
                // coroutines keep running on a disabled component.
                this.enabled = false;
                StartCoroutine(LevelOneCoroutine(golem));
                Sounds.SoundManager.FadeOut("melonlord_glow", 2);
                Sounds.SoundManager.Play("melonlord_activated", new Sounds.SoundOptions{ mixerGroupName="Music" });
                Sounds.SoundManager.Play("melonlord_loop", new Sounds.SoundOptions{ mixerGroupName="Music", delay = 13});
            }
        }
    }
    
    public IEnumerator LevelOneCoroutine(GameObject obj){
        Debug.Log("Started Level 1");
        originalSecondsToWait = secondsToWait;
        originalGolemSpeed = golemSpeed;

        yield return new WaitForSecondsRealtime(6);
        if (obj == null)
		{
			yield return null;
		}

        // With numberOfGolems at 20 and a 5 second delay, i runs from 1 to 19. At i=7 the delay
        // drops to 4.5. At i=8 and i=16 an extra golem spawns and i skips 9 and 17. At i=14 the
        // delay drops by 1.5 to 3.0. That makes 19 golems in all.
        for(int i = 1; i < numberOfGolems; i++){
            
            
            // Every seventh step shortens the delay; the delay stops shrinking once it is below
            // 2.5, so starting from 5.0 it bottoms out at 2.0.
            if(i % 7 == 0){
                if(secondsToWait >= 2.5f){
                    if (i % 14 == 0 && secondsToWait >= 3)
                    {
                        secondsToWait -= 1f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);
                    }
                    secondsToWait -= 0.5f;
                    Debug.Log("I'm waiting for seconds: " + secondsToWait);
                }
            } else if(i % 8 == 0){
                // The extra golem counts as the next index, which the i++ skips.
                StartCoroutine(LevelSpawnCoroutine(golem)); i++;
            }
            StartCoroutine(LevelSpawnCoroutine(golem));
            
            
		    yield return new WaitForSeconds(secondsToWait);
        }
        Debug.Log("Ended Level One");
        Debug.Log("No Golems left");
        yield return new WaitForSecondsRealtime(12);
        Sounds.SoundManager.Play("wave_success", new Sounds.SoundOptions{mixerGroupName = "Voice"});
        yield return new WaitForSeconds(6);
        
        // Yielding the enumerator runs level two inside this coroutine, so a single
        // StopAllCoroutines on this component ends both.
        yield return LevelTwoCoroutine(golem);
    }

    public IEnumerator LevelTwoCoroutine(GameObject obj){
        Debug.Log("Started Level 2");
        Sounds.SoundManager.Play("wave2", new Sounds.SoundOptions{mixerGroupName="Voice"});
        yield return new WaitForSecondsRealtime(4);

        
        // Only the delay is restored; numberOfGolems keeps growing from its level one value, so 20
        // becomes 30.
        secondsToWait = originalSecondsToWait;

		numberOfGolems += 10;
        if (obj == null)
		{
			yield return null;
		}

        // Multiples of 7 are checked before multiples of 6, and the i++ after a multiple of 6
        // skips the next index. Starting from 5.0, i=7 is passed over, and the delay becomes 4.0
        // at i=14, 3.5 at i=21 and 2.5 at i=28.
        for(int i = 1; i < numberOfGolems; i++){
            if(i % 7 == 0){
                if(secondsToWait >= 2.5f){
                    if (i % 14 == 0 && secondsToWait >= 3)
                    {
                        secondsToWait -= 1f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);
                    }else{
                        secondsToWait -= 0.5f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);
                    }
                }
            } else if(i % 6 == 0){
                StartCoroutine(LevelSpawnCoroutine(golem)); i++;
            }
            StartCoroutine(LevelSpawnCoroutine(golem));
            yield return new WaitForSeconds(secondsToWait);
        }
        Debug.Log("Ended Level 2");  
        yield return null;
        yield return new WaitForSecondsRealtime(10);
        // Set before the reload so that Start on the fresh scene shows confetti.
        levelFinished = true;
        SceneManager.LoadScene(0); // Reset to main menu level
    }

    public IEnumerator LevelThreeCoroutine(GameObject obj){
        Debug.Log("Started Level 3");
        secondsToWait = originalSecondsToWait - 1f;
        // Speed is set to the original speed plus 5, and only while the current speed is at most
        // 45. Levels four and five set that same value again rather than adding to it.
        if(golemSpeed <= 45){
        	setGolemSpeed(originalGolemSpeed + 5);
		}
        numberOfGolems += 10;

       	if (obj == null)
		{
			yield return null;
		}

        //START spawn LOGIC

        for(int i = 1; i < numberOfGolems; i++){
            if(i % 7 == 0){
                if(secondsToWait >= 2.5f){
                    if (i % 14 == 0 && secondsToWait >= 3)
                    {
                        secondsToWait -= 1f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);

                    }else{
                         secondsToWait -= 0.5f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);
                    }
                }
            } else if(i % 4 == 0){
                // Every fourth index that is not a multiple of 7 adds a second golem and uses up
                // the next index, so i=4 spawns two golems and the loop moves on to 6.
                StartCoroutine(LevelSpawnCoroutine(golem)); i++;
            }
            StartCoroutine(LevelSpawnCoroutine(golem));
            yield return new WaitForSeconds(secondsToWait);
        }
        
        Debug.Log("Ended Level 3");  
        yield return new WaitForSeconds(20);
        yield return LevelFourCoroutine(golem); 
    }
    public IEnumerator LevelFourCoroutine(GameObject obj){
        Debug.Log("Started Level 4");
        
        secondsToWait = originalSecondsToWait - 1f;   
		if (golemSpeed <= 45){
            setGolemSpeed(originalGolemSpeed + 5);	
        }
        numberOfGolems += 10;
 
        if (obj == null)
		{
			yield return null;
		}

        //START spawn LOGIC

        for(int i = 1; i < numberOfGolems; i++){
            if(i % 7 == 0){
                // Even indices take the extra-spawn branch and skip the odd index after them, so
                // the only multiples of 7 that are reached are multiples of 14. Starting from 4.0,
                // the delay becomes 3.0 at i=14, 2.0 at i=28 and 1.0 at i=42.
                if(secondsToWait >= 1.5f){
                    if (i % 14 == 0 && secondsToWait >= 2)
                    {
                        secondsToWait -= 1f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);

                    }else{
                         secondsToWait -= 0.5f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);
                    }
                }  
            } else if(i % 2 == 0){
                StartCoroutine(LevelSpawnCoroutine(golem)); i++;
            }
            StartCoroutine(LevelSpawnCoroutine(golem));
            yield return new WaitForSeconds(secondsToWait);
        }
        
        Debug.Log("Ended Level 4");  
        yield return new WaitForSeconds(20);
        yield return LevelFiveCoroutine(golem);  
    }

    public IEnumerator LevelFiveCoroutine(GameObject obj){
        Debug.Log("Started Level 5");
        
        secondsToWait = originalSecondsToWait - 1f;   
        if (golemSpeed <= 45){
            setGolemSpeed(originalGolemSpeed + 5);	
        } 
        numberOfGolems += 10;
 
        if (obj == null)
		{
			yield return null;
		}

        //START spawn LOGIC

        for (int i = 1; i < numberOfGolems; i++)
        {
            if (i % 10 == 0)
            {
                if (secondsToWait >= 1.5f)
                {
                    if (i % 20 == 0 && secondsToWait >= 2)
                    {
                        secondsToWait -= 1f;

                    }
                    else
                    {
                        secondsToWait -= 0.5f;
                        Debug.Log("I'm waiting for seconds: " + secondsToWait);
                    }
                }

            }else if (i % 8 == 0)
            {
                StartCoroutine(LevelSpawnCoroutine(golem)); i++ ;
            }
            // Every pass spawns two golems through DoubleSpawnCoroutine, and this i++ counts the
            // second one. Each pass therefore advances i by two, or by three when the extra spawn
            // above also runs.
            StartCoroutine(DoubleSpawnCoroutine(golem)); i++;
            yield return new WaitForSeconds(secondsToWait);
        }

        Debug.Log("Ended Level 5");
        levelFinished = true;
        SceneManager.LoadScene(0); // Reset to main menu level

        yield return null;  
    }
    /// <summary>
    /// Maps direction 1, 2 and 3 to the front, left and right spawn tags and returns a random
    /// object carrying that tag; any other direction gives null. The integer Random.Range excludes
    /// max, so the index stays below the array length. With no tagged object the array is empty,
    /// and indexing it throws.
    /// </summary>
    public override GameObject chooseSpawnComponent(int direction){
        
        if(direction == 1) {
            GameObject[] arrGolemSpawn = GameObject.FindGameObjectsWithTag("front");
            int size = arrGolemSpawn.Length;

            int index = getRandomInt(0,size);
            Debug.Log("SpawnComponent:" + index);
            return arrGolemSpawn[index];
            
        } else if(direction == 2) {
            GameObject[] arrGolemSpawn = GameObject.FindGameObjectsWithTag("left");
            int size = arrGolemSpawn.Length;

            int index = getRandomInt(0,size);
            Debug.Log("SpawnComponent:" + index);
            return arrGolemSpawn[index];

        } else if(direction == 3) {
            GameObject[] arrGolemSpawn = GameObject.FindGameObjectsWithTag("right");
            int size = arrGolemSpawn.Length;

            int index = getRandomInt(0,size);
            Debug.Log("SpawnComponent:" + index);
            return arrGolemSpawn[index];
        }
        return null;

    }

    public override int getRandomDirection(int min, int max){
         
        // The integer Random.Range excludes max, so the (1, 4) call in SpawnScript yields 1, 2 or
        // 3.
        int range = getRandomInt(min,max);

        Debug.Log("SpawnDirection" + range);
        return range;
    }
    public int getRandomInt(int min, int max){
        return UnityEngine.Random.Range(min,max);
    }

    /// <summary>
    /// Finishes on the first frame with no object tagged Golem, repeating the tag search once per
    /// frame until then.
    /// </summary>
    public IEnumerator waituntilZeroGolems(){
        while (GameObject.FindGameObjectsWithTag("Golem").Length != 0) {
            yield return null;
        }
	}

	
}
