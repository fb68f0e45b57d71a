/*
 * Each time the object is enabled, it destroys its cloud children and spawns 16 to 30 clouds
 * pushed up to 34 units along their path. A coroutine then adds one more cloud every 1.1 to 1.9
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudHandler : MonoBehaviour
{
    public GameObject[] cloudPrefabs;



    void Start()
    {
    }

    void OnEnable(){
        foreach(Transform cloud in transform){
            Destroy(cloud.gameObject);
        }

        int spawnamount = Random.Range(16, 31);
        for(int i = 0; i < spawnamount; i ++){
            GameObject obj = SpawnCloud();
            obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z + Random.Range(0.0f, 34.0f));
        }

        StopCoroutine(SpawnClouds());
        StartCoroutine(SpawnClouds());
    }

    void Update()
    {
        
    }

    IEnumerator SpawnClouds(){
        while(true){
            SpawnCloud();
            yield return new WaitForSeconds(Random.Range(1.1f, 1.9f));
        }
    }
    GameObject SpawnCloud(){
        GameObject obj = Instantiate(cloudPrefabs[Random.Range(0, cloudPrefabs.Length)], transform);
        // Clouds start at local z -34, with x within 12 of center and y from 0 to -4. Since Cloud
        // removes itself after 74 units, a cloud spawned here is gone near z 40.
        obj.transform.localPosition = new Vector3(Random.Range(-12.0f, 12.0f), Random.Range(0.0f, -4.0f), -34.0f);
        return obj;
    }
}
