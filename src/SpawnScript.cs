/*
 * Spawns golem prefabs at random points of spawn areas. Each spawn asks the overridable
 * getRandomDirection and chooseSpawnComponent for a spawn object; those return 0 and null here and
 * are overridden by LevelController. The prefab is then placed at a random integer point inside
 * that object's MeshCollider bounds, at height 0.5. Each chosen point is recorded in usedPoints,
 * and getRandomPoint draws again recursively whenever a point is already taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnScript : Golem{
    [Range(10, 50)]
    public int numberOfGolems = 20;
    public GameObject golem;
    public GameObject spawnArea;
    public MeshCollider col;
    public List<Vector3> usedPoints;

    void Start()
    {
        usedPoints = new List<Vector3>();
    }

   public IEnumerator LevelSpawnCoroutine(GameObject obj){

        int spawnComponent = getRandomDirection(1,4);
        MeshCollider getMesh = chooseSpawnComponent(spawnComponent).GetComponent<MeshCollider>();
        GameObject golem = Instantiate(obj);
        Vector3 point = getRandomPoint(getMesh);
        usedPoints.Add(point);
        golem.gameObject.transform.position = new UnityEngine.Vector3(point.x, 0.5f, point.z);
        yield return null;
    }

    public IEnumerator DoubleSpawnCoroutine(GameObject obj){

        // Places two golems, one frame apart.
        for(int i = 0; i<2; i++){
            int spawnComponent = getRandomDirection(1,4);
            MeshCollider getMesh = chooseSpawnComponent(spawnComponent).GetComponent<MeshCollider>();
            GameObject golem = Instantiate(obj);
            Vector3 point = getRandomPoint(getMesh);
            usedPoints.Add(point);
            golem.gameObject.transform.position = new UnityEngine.Vector3(point.x, 0.5f, point.z);
            yield return null;
        }

        yield return null;
    }

   
    
    public virtual GameObject chooseSpawnComponent(int direction){return null;}

   public Vector3 getRandomPoint(MeshCollider col){
        int valueX = 0; int valueZ = 0;

        // Random.Range returns a float that the int cast truncates toward zero, so bounds from
        // -3.7 to 2.2 give x values from -3 to 2.
        valueX = (int)Random.Range(col.bounds.min.x, col.bounds.max.x);
        valueZ = (int)Random.Range(col.bounds.min.z, col.bounds.max.z);
        
        Vector3 point = new Vector3(valueX, 0, valueZ);

        if(usedPoints.Contains(point))
        {
            //try to get random spawnpoint again
            return getRandomPoint(col);
        } 
        return point;
   }

    public void setNumberOfGolems(int amount)
    {
        this.numberOfGolems = amount;
    }

    public virtual int getRandomDirection(int min, int max){return 0;}
}
