using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour
{
	public string keyValue;

	/// <summary>
	/// Runs in Awake, so the text is already set by the time any Start method runs.
	/// </summary>
	public void Awake ()
	{
		LocalizeTextMesh(keyValue);
	}

    /// <summary>
    /// Sets the text value of the set TextMesh to the specified key.
    /// </summary>
    /// <param name="keyValue">The key value from the Excel document.</param>
	public void LocalizeTextMesh(string keyValue)
	{
		// Only null is rejected; an empty key is still passed on to Language.Get.
		if (keyValue == null)
		{
			Debug.LogError("Please set the KeyValue that should be used for this TextMesh ("+name+")");
			return;
		}

		TextMesh txtMesh = gameObject.GetComponent<TextMesh>();
		txtMesh.text = Language.Get(keyValue);
	}
}
