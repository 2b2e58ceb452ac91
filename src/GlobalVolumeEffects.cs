/*
 * Finds the player component when it starts and holds Volume override fields, along with a
 * coroutine that steps color saturation upward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class GlobalVolumeEffects : MonoBehaviour
{
    private Volume volume;
    private ColorAdjustments colorAd;
    private Vignette vignette;
    private Coroutine ultimoVolume;
    private Player player;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    }

    private void Update()
    {

    }

    IEnumerator BajarSaturacion()
    {
        // The check comes after each 0.05 step every 0.025 s, so saturation always rises at least
        // once and stops at or above 0.4.
        do
        {
            colorAd.saturation.value += 0.05f;
            yield return new WaitForSeconds(0.025f);
        }
        while (colorAd.saturation.value < 0.4f);
    }
}
