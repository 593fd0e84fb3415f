/*
 * Handles golem contact with the player. A collider tagged Golem entering the trigger costs
 * golemDamage health, or runs DieCoroutine when health would reach zero. DieCoroutine sets the
 * static death flag and hits every golem. It then stops all LevelController coroutines so no
 * further waves spawn and fades the boss music. Finally it moves the mixer to the Died snapshot,
 * fades in diedScreen and reloads scene 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour {
    public int playerHealth = 1;
    private const int golemDamage = 1; 
    public CanvasGroup diedScreen;
    public static bool playerHasDied;

    // Use this for initialization
    void Start () {
        playerHasDied = false;
    }

    public void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Golem") {
            // With the default health of 1, the first golem contact is fatal.
            if (playerHealth <= golemDamage){
                StartCoroutine(DieCoroutine());
            }else{
                StartCoroutine(DamageCoroutine());
            }
        }
    }

    public IEnumerator DamageCoroutine() {
        playerHealth -= golemDamage;

        yield return null;
    }

    public IEnumerator DieCoroutine()
    {
        playerHasDied = true;
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Golem"))
        {
            g.GetComponent<Golem>().Hit(null, null);
        }
        LevelController.Inst.StopAllCoroutines();

        Sounds.SoundManager.FadeOut("melonlord_activated", 1);
        Sounds.SoundManager.FadeOut("melonlord_loop", 1);

        Sounds.SoundManager.Inst.Mixer.FindSnapshot("Died").TransitionTo(1);
        Sounds.SoundManager.Play("player_died", new Sounds.SoundOptions { mixerGroupName = "Music", delay = 1});
        
        // Do some fade out on the vignette thing.
        yield return FadeOutRoutine();
        yield return new WaitForSecondsRealtime(4f);

        SceneManager.LoadScene(0);
    }

    // Get playerdied state
    public bool hasPlayerDied()
    {
        return playerHasDied;
    }

    // White smoke vignette animation
    private IEnumerator FadeOutRoutine() {
        while(diedScreen.alpha < 1f) {
            // Alpha rises by a quarter per second, so fading in from 0 takes four seconds.
            diedScreen.alpha = Mathf.MoveTowards(diedScreen.alpha, 1f, Time.deltaTime/4);
            yield return null;
        }
    }
}
