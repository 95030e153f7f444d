/*
 * Builds a flat four-vertex quad in the XY plane at start and assigns it to this object's
 * MeshFilter; since the class runs in edit mode, the quad also appears in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
[RequireComponent (typeof (MeshRenderer))]
public class Geometry : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		makePlane(1,1);
	}
	
	void makePlane(float sizeX, float sizeY) {      
        Vector3[] _v = new Vector3[4];
        // sizeX and sizeY are half-extents, since corners sit at plus and minus each size, so
        // makePlane(1,1) gives a 2 by 2 quad centred on the origin.
        _v[0] = new Vector3( sizeX,  sizeY, 0);
        _v[1] = new Vector3( sizeX, -sizeY, 0);
        _v[2] = new Vector3(-sizeX, -sizeY, 0);
        _v[3] = new Vector3(-sizeX,  sizeY, 0);					
        
		// Two triangles, 0-1-3 and 2-3-1, share the diagonal from vertex 1 to vertex 3 to cover
		// the whole square.
		int[] _t = { 0,1,3,2,3,1 };
		
		Vector2[] _uv = new Vector2[4];
		_uv[0] = new Vector2(1,1);
		_uv[1] = new Vector2(1,0);
		_uv[2] = new Vector2(0,0);
		_uv[3] = new Vector2(0,1);
		
		Mesh mesh = new Mesh ();
		mesh.vertices = _v;
		mesh.triangles = _t;
		mesh.uv = _uv;
		mesh.RecalculateNormals();

		GetComponent<MeshFilter>().mesh = mesh;
	}		

}
