/*
 * Segment data for the road generator: length places the next segment, and creationCount is how
 * many copies run before a tunnel.
 */
using UnityEngine;

public sealed class RoadProperties : MonoBehaviour
{
	public int length;
	public int creationCount;
	public float[] lanesXPosition;
	
	[SerializeField]
	private GameObject tunnelSign;
	
	internal Transform T
	{
		get { return transform; }
	}

	internal GameObject TunnelSign
	{
		get { return tunnelSign; }
		set { tunnelSign = value; }
	}
}
