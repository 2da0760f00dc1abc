/*
 * Emits a burst of particles from one of three colour groups of particle systems each time the
 * matching Trigger method is called. Each burst is Main.MaxStartLineParticles particles per
 * system. The GameObject fields and HideAll take no part in this.
 */
using UnityEngine;


public class StartParticlesTrigger : MonoBehaviour {

	public GameObject redParticles;
	public GameObject orangeParticles;
	public GameObject greenParticles;

	public ParticleSystem[] redParts; 
	public ParticleSystem[] yellowParts;
	public ParticleSystem[] greenParts;
  
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void TriggerRed()
	{
		// Each system in the array gets its own full burst, so the total emitted is the array
		// length times MaxStartLineParticles.
		foreach (ParticleSystem particle in redParts) 
		{
			particle.Emit(Main.MaxStartLineParticles);
		}


	}

	public void TriggerOrange()
	{	
		foreach (ParticleSystem particle in yellowParts) 
		{
			particle.Emit(Main.MaxStartLineParticles);
		}

	}

	public void TriggerGreen()
	{
		foreach (ParticleSystem particle in greenParts) 
		{
			particle.Emit(Main.MaxStartLineParticles);
		}

	}

	public void HideAll()
	{
	}


}
