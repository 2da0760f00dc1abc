using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class EngineWorldTests
{
	static readonly List<string> log = new List<string>();

	class Listener : MonoBehaviour
	{
		void OnTriggerEnter(Collider c) { log.Add(name + ".Enter:" + c.name); }
		void OnTriggerStay(Collider c) { log.Add(name + ".Stay:" + c.name); }
		void OnTriggerExit(Collider c) { log.Add(name + ".Exit:" + c.name); }
	}

	public EngineWorldTests() { EngineHost.Reset(); log.Clear(); }

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

	[Fact]
	public void RaycastHitsARunTimeMeshOnItsLayersOnly()
	{
		var road = new GameObject("Road");
		road.layer = 9;
		road.transform.position = new Vector3(0, 1, 0);
		var mesh = road.AddComponent<MeshFilter>().mesh;
		mesh.vertices = new[] { new Vector3(-5, 0, -5), new Vector3(-5, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 0, -5) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		road.AddComponent<MeshCollider>().sharedMesh = mesh;

		Assert.True(Physics.Raycast(new Vector3(1, 5, 2), Vector3.down, out RaycastHit hit, 10f, 1 << 9));
		Assert.True(Vector3.Distance(new Vector3(1, 1, 2), hit.point) < 1e-4f);
		Assert.True(Vector3.Distance(Vector3.up, hit.normal) < 1e-4f);
		Assert.Equal(4f, hit.distance, 4);
		Assert.Same(road, hit.collider.gameObject);

		Assert.False(Physics.Raycast(new Vector3(1, 5, 2), Vector3.down, out hit, 10f, 1 << 8));
		Assert.False(Physics.Raycast(new Vector3(1, 5, 2), Vector3.down, out hit, 3f, 1 << 9));
		Assert.False(Physics.Raycast(new Vector3(1, -5, 2), Vector3.up, out hit, 10f, 1 << 9)); // back face
	}

	[Fact]
	public void TriggerSendsEnterStayExitToBothSides()
	{
		var gate = new GameObject("Gate");
		gate.AddComponent<BoxCollider>().isTrigger = true;
		gate.AddComponent<Listener>();
		var car = new GameObject("Car");
		car.transform.position = new Vector3(10, 0, 0);
		car.AddComponent<SphereCollider>();
		car.AddComponent<Rigidbody>().useGravity = false;
		car.AddComponent<Listener>();

		Frames(3);
		Assert.Empty(log);
		car.transform.position = new Vector3(0.5f, 0, 0);
		Frames(3);
		Assert.Equal(new[] { "Car.Enter:Gate", "Gate.Enter:Car" }, log.GetRange(0, 2));
		Assert.Contains("Car.Stay:Gate", log);
		log.Clear();
		car.transform.position = new Vector3(10, 0, 0);
		Frames(3);
		Assert.Equal(new[] { "Car.Exit:Gate", "Gate.Exit:Car" }, log);
	}

	[Fact]
	public void RigidbodyFallsUnderGravityWithDrag()
	{
		var body = new GameObject("Body").AddComponent<Rigidbody>();
		body.drag = 0.5f;
		Frames(60);
		int steps = Mathf.RoundToInt(Time.fixedTime / Time.fixedDeltaTime);
		float v = 0;
		for (int i = 0; i < steps; i++) v = (v - 9.81f * 0.02f) * (1f - 0.5f * 0.02f);
		Assert.Equal(50, steps);
		Assert.Equal(v, body.velocity.y, 3);
		Assert.True(body.position.y < -3f);

		body.isKinematic = true;
		Assert.Equal(Vector3.zero, body.velocity);
	}

	[Fact]
	public void SubmitPressesAButtonAndMoveSelectsTheNeighbourInThatDirection()
	{
		var events = new GameObject("EventSystem").AddComponent<EventSystem>();
		Button Make(string name, float x)
		{
			var b = new GameObject(name, typeof(RectTransform)).AddComponent<Button>();
			b.transform.position = new Vector3(x, 0, 0);
			return b;
		}
		var left = Make("Left", 0);
		var middle = Make("Middle", 100);
		var far = Make("Far", 300);
		int clicks = 0;
		middle.onClick.AddListener(() => clicks++);

		events.SetSelectedGameObject(middle.gameObject);
		ExecuteEvents.Execute(middle.gameObject, new BaseEventData(events), ExecuteEvents.submitHandler);
		Assert.Equal(1, clicks);

		var move = new AxisEventData(events) { moveDir = MoveDirection.Left };
		ExecuteEvents.Execute(middle.gameObject, move, ExecuteEvents.moveHandler);
		Assert.Same(left.gameObject, events.currentSelectedGameObject);
		move.moveDir = MoveDirection.Right;
		ExecuteEvents.Execute(left.gameObject, move, ExecuteEvents.moveHandler);
		Assert.Same(middle.gameObject, events.currentSelectedGameObject);

		middle.interactable = false;
		ExecuteEvents.Execute(middle.gameObject, new BaseEventData(events), ExecuteEvents.submitHandler);
		Assert.Equal(1, clicks);
		ExecuteEvents.Execute(left.gameObject, move, ExecuteEvents.moveHandler);
		Assert.Same(far.gameObject, events.currentSelectedGameObject);
	}

	[Fact]
	public void SliderClampsAndReportsChanges()
	{
		var slider = new GameObject("Slider").AddComponent<Slider>();
		var seen = new List<float>();
		slider.onValueChanged.AddListener(seen.Add);
		slider.minValue = 2;
		slider.maxValue = 5;
		slider.value = 9;
		slider.value = 5;
		slider.wholeNumbers = true;
		slider.value = 3.4f;
		Assert.Equal(new[] { 2f, 5f, 3f }, seen);
	}
}
