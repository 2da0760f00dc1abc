/*
 * Draws a minimap: a line through the track positions it is given, and markers that follow the
 * racing cars and the pacer. Start loads the marker prefabs and the LineRenderer, so Setup must
 * run after it. Setup builds the markers only when Main.showMinimap is set, and isActive then
 * gates Update, AddTrackPiece and CleanUp. AddTrackPiece keeps at most segAmount points, sliding
 * the window once it is full.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour
{
	LineRenderer trackLine;
	GameObject carMarkerPrefab;
	GameObject pacerMarkerPrefab;
	
	Vector3[] points;
	int idx;
	GameObject pacerMarker;
	GameObject[] carMarkers;
	bool isActive = false;
	int segAmount;

	// Start is called before the first frame update
    void Start()
    {
		carMarkerPrefab = Resources.Load<GameObject>("CarMarker");
		pacerMarkerPrefab = Resources.Load<GameObject>("PacerMarker");

		trackLine = GetComponent<LineRenderer>();
    }
	
	public void Setup()
	{
		if(Main.showMinimap)
		{
			// Destroys markers left from an earlier Setup so that repeated calls don't stack
			// copies.
			CleanUp();
			
			segAmount	= Main.mRoad.GetTotalSegNum();

			points = new Vector3[segAmount];
			idx = 0;

			for (int i = idx; i < points.Length; i++)
			{
				points[i] = Vector3.zero;
			}

			pacerMarker	= Instantiate(pacerMarkerPrefab, Vector3.zero, Quaternion.identity);

			// One marker for each player entry from 0 to gNumPlayers-2, tinted with that player's
			// uiColour.
			carMarkers	= new GameObject[ Main.gNumPlayers-1 ];
			for (int i = 0; i < Main.gNumPlayers-1; i++)
			{
				GameObject marker	= Instantiate(carMarkerPrefab, Vector3.zero, Quaternion.identity);
				Renderer rend	= marker.GetComponent<Renderer>();
				rend.material.SetColor( "_Color", Main.gPlayerInfo[i].uiColour );

				carMarkers[i]	= marker;
			}
			
			isActive = true;
		}
	}

	public void CleanUp()
	{
		if(isActive)
		{
			Destroy(pacerMarker);

			foreach(GameObject m in carMarkers)
			{
				Destroy(m);
			}
		}
		
		isActive = false;
	}
	
    // Update is called once per frame
    void Update()
    {
		if( Main.showMinimap && isActive)
		{
			for (int i = 0; i < Main.gNumPlayers-1; i++)
			{
				// A null entry leaves its marker where it was.
				if(Main.gPlayerInfo[i] != null)
					carMarkers[i].transform.position	= Main.gPlayerInfo[i].raceCar.gameObject.transform.position;
			}
			
			pacerMarker.transform.position = Main.mPacer.transform.position;
		}
    }

	public void AddTrackPiece(Vector3 pos)
	{
		if(isActive)
		{
			// Once full, every point shifts one slot left to drop the oldest, and pos goes last:
			// with segAmount 3 and points A,B,C, adding D gives B,C,D.
			if(idx == segAmount)
			{
				for (int i = 0; i < points.Length-1; i++)
				{
					points[i] = points[i+1];
				}
				points[segAmount-1] = pos;
				trackLine.SetPositions(points);
			}
			else
			{
				trackLine.SetVertexCount(idx+1);
				points[idx] = pos;
				idx++;

				Vector3[] newPos;
				if(idx == segAmount)
				{
					newPos		= new Vector3[segAmount];
					for (int i = 0; i < idx-1; i++)
					{
						newPos[i] = points[i];
					}
					newPos[segAmount-1] = pos;
					trackLine.SetVertexCount(segAmount);
				}
				else
				{
					newPos		= new Vector3[idx];
					for (int i = 0; i < idx; i++)
					{
						newPos[i] = points[i];
					}
				}

				trackLine.SetPositions(newPos);
			}
		}
	}
}
