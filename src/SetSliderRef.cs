/*
 * Component holding a private Slider field; its Awake method has no body.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetSliderRef : MonoBehaviour
{
	private Slider mySlider;
	
	void Awake ()
	{

	}
	
	


}
