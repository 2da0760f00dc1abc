/*
 * Scales scene cost to the quality level. On Start it zeroes, halves or cuts to a tenth the
 * particle systems listed in the inspector, hides the listed objects, then applies the current
 * QualitySettings level. That last step sets the global particle caps, toggles the sun shaft,
 * shaft colour and bloom camera effects, and shows or hides DirtyReflection objects.
 * UpdatePerformanceSettings is public and can be rerun, and the static helpers scale particle
 * systems anywhere in a hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityStandardAssets.ImageEffects;

public class PerformanceSetup : MonoBehaviour 
{
    [SerializeField]
    private SunShafts[] sunShaftComps;
    [SerializeField]
    private ShaftsColourCycle[] shaftsColCycleComps;
    [SerializeField]
    private BloomOptimized[] bloomComps;

    public List<ParticleSystem> ParticleSystemsToKill = new List<ParticleSystem>();
    public List<ParticleSystem> ParticleSystemsToHalve = new List<ParticleSystem>();
    public List<ParticleSystem> ParticleSystemsToTenth = new List<ParticleSystem>();
    public List<GameObject> GameObjectsToKill = new List<GameObject>();

    public static float ReduceMaxParticlesBy = 0.1f;
    public static int MoteParticles = 100;

    // clamp deltaTime for lower frame rates
    public static float MaxDeltaTime = 0.2f;
    
    // fixedDeltaTime for lower frame rates
    public static float FixedDeltaTime = 0.01f;

    void Awake() 
    {

    }
	
	/// <summary>
	/// Includes inactive children. Both the cap and the emission rate scale by amount and truncate.
	/// With amount 0.5, a cap of 1000 and a rate of 30 become 500 and 15, while a rate of 1 becomes
	/// 0, which also switches emission off.
	/// </summary>
	public static void ReduceAllParticles(GameObject root, float amount)
    {
        ParticleSystem[] allSystems = root.GetComponentsInChildren<ParticleSystem>(true);
        foreach(ParticleSystem particle in allSystems)
        {
            particle.maxParticles = (int)(particle.maxParticles * amount);
            SetEmissionRate(particle, (int)(particle.emission.rate.constantMax * amount));
        }
    }

    /// <summary>
    /// Replaces the emission rate with a fresh curve holding only the new value; em is a handle, so
    /// writing to it changes p. A zero rate also disables the emission module, and a positive rate
    /// never re-enables it.
    /// </summary>
    static void SetEmissionRate(ParticleSystem p, int rate)
    {
        ParticleSystem.MinMaxCurve curve;
        curve = new ParticleSystem.MinMaxCurve();
        curve.constantMax = rate;

        var em = p.emission;
        em.rate = curve;

        if (rate == 0)
        {
            em.enabled = false;
        }
    }

    /// <summary>
    /// With ReduceMaxParticlesBy at 0.1, a rate of 250 gives 25; results truncate toward zero.
    /// </summary>
    public static int GetMaxParticles(int rate)
    {
        return (int)(rate * ReduceMaxParticlesBy);
    }

    /// <summary>
    /// Levels 2 to 5 keep camera effects and dirty reflections on, and levels 0 and 1 turn them
    /// off. Particle caps are 100 per level from 1 to 5, and 50 at level 0. Any other level changes
    /// nothing.
    /// </summary>
    public void UpdatePerformanceSettings()
    {
        switch(QualitySettings.GetQualityLevel())
        {
            case 5:
                Main.MaxParticles = Main.MaxStartLineParticles = 500;
                SetCameraEffects(true);
                Main.showDirtyReflection = true;
                ShowDirtyReflections();
                break;
            case 4:
                Main.MaxParticles = Main.MaxStartLineParticles = 400;
                SetCameraEffects(true);
                Main.showDirtyReflection = true;
                ShowDirtyReflections();
                break;
            case 3:
                Main.MaxParticles = Main.MaxStartLineParticles = 300;
                SetCameraEffects(true);
                Main.showDirtyReflection = true;
                ShowDirtyReflections();
                break;
            case 2:
                Main.MaxParticles = Main.MaxStartLineParticles = 200;
                SetCameraEffects(true);
                Main.showDirtyReflection = true;
                ShowDirtyReflections();
                break;
            case 1:
                Main.MaxParticles = Main.MaxStartLineParticles = 100;
                SetCameraEffects(false);
                Main.showDirtyReflection = false;
                HideDirtyReflections();
                break;
            case 0:
                Main.MaxParticles = Main.MaxStartLineParticles = 50;
                SetCameraEffects(false);
                Main.showDirtyReflection = false;
                HideDirtyReflections();
                break;
        }
    }

    void ShowDirtyReflections()
    {
        // Includes inactive objects, since HideDirtyReflections deactivates them and they must be
        // found again.
        DirtyReflection[] refls = UnityEngine.Object.FindObjectsOfType<DirtyReflection>(true);
        foreach(var refl in refls)
        {
            refl.enabled = true;
            // DirtyReflection.Start turns the renderer off on a car that starts at a low quality level.
            refl.GetComponent<MeshRenderer>().enabled = true;
            refl.gameObject.SetActive(true);
        }
    }

    void HideDirtyReflections()
    {
        DirtyReflection[] refls = UnityEngine.Object.FindObjectsOfType<DirtyReflection>();
        foreach (var refl in refls)
        {
            refl.enabled = false;
            refl.gameObject.SetActive(false);
        }
    }

    void SetCameraEffects(bool val)
    {
        foreach (SunShafts comp in sunShaftComps)
            comp.enabled = val;

        foreach (ShaftsColourCycle comp in shaftsColCycleComps)
            comp.enabled = val;

        foreach (BloomOptimized comp in bloomComps)
            comp.enabled = val;
    }

	// Use this for initialization
	void Start () 
    {
        foreach (ParticleSystem particle in ParticleSystemsToKill)
        {
            particle.maxParticles = 0;
            SetEmissionRate(particle, 0);
        }

        foreach (ParticleSystem particle in ParticleSystemsToHalve)
        {
            // Integer division, so a cap of 5 becomes 2.
            particle.maxParticles /= 2;
            SetEmissionRate(particle, (int)(particle.emission.rate.constantMax / 2));
        }

        foreach (ParticleSystem particle in ParticleSystemsToTenth)
        {
            particle.maxParticles = (int)(particle.maxParticles * 0.1);
            SetEmissionRate(particle, (int)(particle.emission.rate.constantMax * 0.1));
        }

        foreach (GameObject obj in GameObjectsToKill)
        {
            obj.SetActive(false);
            obj.transform.localScale = new Vector3(0,0,0);
        }

        // Runs after the per-list cuts, so the caps, effects and reflections match the quality
        // level present at Start.
        UpdatePerformanceSettings();
	}

    void Update()
    {
    }
}
