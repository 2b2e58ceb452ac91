/*
 * Drives a Cinemachine virtual camera: picks lens size and zoom animation names by screen height
 * in Start, plays or reverses zoom animations, and sets Perlin noise amplitude for timed shakes.
 * Only one shake coroutine is tracked at a time.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CinemachineShake : MonoBehaviour
{
    private CinemachineVirtualCamera cvc;
    private CinemachineBasicMultiChannelPerlin perlin;
    private Coroutine ultimoShake;
    private string ZoomIn;
    private string ZoomOut;
    [HideInInspector]
    public Animator animator;

    void Start()
    {
        cvc = GetComponent<CinemachineVirtualCamera>();
        perlin = cvc.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        animator = GetComponent<Animator>();
        // A height of exactly 1080 uses size 8.4375 and the plain animation names; any other
        // height uses size 6 and the "768" variants.
        if (Screen.height == 1080)
        {
            cvc.m_Lens.OrthographicSize = 8.4375f;
            ZoomIn = "ZoomIn";
            ZoomOut = "ZoomOut";
            animator.Play("StandBy");
        }
        else
        {
            cvc.m_Lens.OrthographicSize = 6f;
            ZoomIn = "ZoomIn 768";
            ZoomOut = "ZoomOut 768";
            animator.Play("StandBy 768");
        }
    }

    public void Acercar()
    {
        animator.Play(ZoomIn);
    }
    public void CancelarZoom()
    {
        // normalizedTime is clamped to 1 so a finished clip gives a remaining time of zero.
        float tiempoActual = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        if (tiempoActual > 1.0f)
            tiempoActual = 1.0f;
        float tiempoReal = animator.GetCurrentAnimatorStateInfo(0).length;
        // This is the time left in the current clip; with length 2 s and normalized time 0.25 it
        // is 1.5 s, and ZoomOut starts at that point on layer 0.
        float tiempoAtascado = tiempoReal - tiempoActual * tiempoReal;
        animator.PlayInFixedTime(ZoomOut, 0,  tiempoAtascado);
    }

    public void ReactivarZoom()
    {
        // The same remaining-time offset as in CancelarZoom, applied to ZoomIn.
        float tiempoActual = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        if (tiempoActual > 1.0f)
            tiempoActual = 1.0f;
        float tiempoReal = animator.GetCurrentAnimatorStateInfo(0).length;
        float tiempoAtascado = tiempoReal - tiempoActual * tiempoReal;
        animator.PlayInFixedTime(ZoomIn, 0, tiempoAtascado);
    }

    public void Alejar()
    {
        animator.Play(ZoomOut);
    }

    public void Shake(float intensity, float time)
    {
        // The running shake is stopped first, so its end cannot cut the new one short; StopShake
        // stops the latest one.
        if (ultimoShake != null) StopCoroutine(ultimoShake);
        ultimoShake = StartCoroutine(IniciarEfectoShake(intensity, time));
    }

    private IEnumerator IniciarEfectoShake(float i, float s)
    {
        // The amplitude holds at the given intensity for s seconds.
        perlin.m_AmplitudeGain = i;
        yield return new WaitForSeconds(s);
        // Lerp with t of 1 returns its end value, so this sets the amplitude to 0.
        perlin.m_AmplitudeGain = Mathf.Lerp(i, 0f, 1f);
    }

    public void StopShake(float intensity)
    {
        StopCoroutine(ultimoShake);
        // As in the coroutine, this evaluates to 0 whatever intensity is passed.
        perlin.m_AmplitudeGain = Mathf.Lerp(intensity, 0f, 1f);
    }
}
