/*
 * Every delay seconds, sets the Animator's Pose integer to a random value from 0 to 4, since
 * integer Random.Range excludes its upper bound; frame time accumulates between changes.
 */
using System;
using UnityEngine;
using lib.utils;
using lib;

public class DragonAnimatedImageRandomPose : MonoBehaviour {

    private Animator anim;
    private float timer;
    public float delay = 1f;

	// Use this for initialization
	void Start () {
        anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {

        if(timer >= delay)
        {
            anim.SetInteger("Pose", UnityEngine.Random.Range(0, 5));
            timer = 0;
        }
        else
        {
            timer += Time.deltaTime;
        }
	}
}
