/*
 * Makes an object bob around its starting local position along three axes, each following its own
 * sine wave, using a coroutine that runs once per frame while the component is enabled. OnEnable
 * can randomize the parameters before starting the coroutine, which records the starting pose.
 * OnDisable stops the coroutine, and DisableAndResetPosition puts the recorded pose back.
 */
using UnityEngine;
using System.Collections;
using System;

public class FloatingTransform : MonoBehaviour
{
    //Enable To Disable After Awake()
    public bool DisableOnAwake = true;

    //Sine parameters
    public float ForwardAmplitude = 0;
    public float ForwardSpeed;
    [Space(10)] public float UpAmplitude = 0;
    public float UpSpeed;
    [Space(10)] public float RightAmplitude = 0;
    public float RightSpeed;

    
    //Used to genrate random variables
    [Header("Randomization")] public bool Randimize = false;
    public float RandomizeCoefficient = 0.3f;

    private Vector3 _initialPosition;
    private Quaternion _initialRotation;

    private Transform _cachedTransform;

    private Transform cachedTransform
    {
        get
        {
            if(_cachedTransform == null)
                _cachedTransform = transform;
            return _cachedTransform;
        }
    }

    void Awake()
    {
        // Disabling in Awake keeps OnEnable from running, so floating starts only once something
        // enables the component.
        if(DisableOnAwake)
            enabled = false;
    }

    void OnEnable()
    {
        if(Randimize)
            Randomize();
        StartCoroutine(AnimationCoroutine());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    //Generates values in range of [coefficient * value; value]
    void Randomize()
    {
        // Each call overwrites the fields, so repeated enables keep narrowing them: an amplitude
        // of 10 with coefficient 0.3 becomes a value from 3 to 10, and the next range starts from
        // that value.
        ForwardAmplitude = UnityEngine.Random.Range(ForwardAmplitude * RandomizeCoefficient, ForwardAmplitude);
        ForwardSpeed = UnityEngine.Random.Range(ForwardSpeed * RandomizeCoefficient, ForwardSpeed);
        
        UpAmplitude = UnityEngine.Random.Range(UpAmplitude * RandomizeCoefficient, UpAmplitude);
        UpSpeed = UnityEngine.Random.Range(UpSpeed * RandomizeCoefficient, UpSpeed);
        
        RightAmplitude = UnityEngine.Random.Range(RightAmplitude * RandomizeCoefficient, RightAmplitude);
        RightSpeed = UnityEngine.Random.Range(RightSpeed * RandomizeCoefficient, RightSpeed);
    }

    public void DisableAndResetPosition()
    {
        if (enabled)
        {
            // Setting enabled to false runs OnDisable, which stops the coroutine before the
            // recorded pose is restored, so the loop cannot move the object again.
            enabled = false;
            cachedTransform.localPosition = _initialPosition;
            cachedTransform.localRotation = _initialRotation;
        }
    }

    IEnumerator AnimationCoroutine()
    {
        // The pose is recorded on every start, so a later enable floats around wherever the object
        // was left.
        _initialPosition = cachedTransform.localPosition;
        _initialRotation = cachedTransform.localRotation;
        float timer = 0.0f;

        while (true)
        {
            // Dividing by 100 means an amplitude of 5 gives a swing of ±0.05 units; forward moves
            // z and right moves x.
            float forwardelta = Mathf.Sin(timer * ForwardSpeed) * ForwardAmplitude / 100;
            float upDelta = Mathf.Sin(timer * UpSpeed) * UpAmplitude / 100;
            float rightDelta = Mathf.Sin(timer * RightSpeed) * RightAmplitude / 100;

            cachedTransform.localPosition = new Vector3(
                _initialPosition.x + rightDelta,
                _initialPosition.y + upDelta,
                _initialPosition.z + forwardelta);

            // Speeds are in radians per second of this timer, so a speed of 2 repeats every π
            // seconds, about 3.14.
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
