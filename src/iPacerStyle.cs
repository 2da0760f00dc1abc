using UnityEngine;
using InControl;

/// <summary>
/// How a pacer type flies: steered by the AI towards a target or by a human's pad, then moved.
/// </summary>
public interface iPacerStyle
{
	void Reset();
	void SetPacer(mbPacer inPacer);
	void AiControl(Vector3 relTarget);
	void HumanControl(InputDevice inDev);
	void Move();
}
