/*
 * Keeps its object pinned at _ShadowHeight and fades its quad as the parent rises: alpha is 1 at
 * parent height 0 and 0 from height 10 up, so height 4 gives 0.6. Start expects a parent and a
 * MeshFilter on this object.
 */
using UnityEngine;

public class ShadowPlacer : MonoBehaviour 
{
	private float 			_alpha					= 0f;

	private Transform		_parent					= null;
	private Transform		_cachedTransform		= null;
	private Mesh			_cachedMesh				= null;

	public float	 		_ShadowHeight 			= 0.01f;

	// Use this for initialization
	void Start () 
	{
		_parent										= base.transform.parent;
		_cachedTransform							= base.transform;

		MeshFilter tempMeshFilter					= base.GetComponent<MeshFilter>();
		tempMeshFilter.sharedMesh					= Geometry.CreateRectangle(Vector2.one, true, true);

		_cachedMesh									= tempMeshFilter.sharedMesh;
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		// Runs in LateUpdate, after Update moves things this frame; only y is forced, while x and
		// z follow.
		_cachedTransform.position					= new Vector3(_cachedTransform.position.x, _ShadowHeight, _cachedTransform.position.z);

		_alpha										= 1f - Mathf.Clamp01(_parent.position.y / 10f);
		Color[] tempColorArray						= _cachedMesh.colors;
		// Only alpha changes; the vertex RGB stays as the mesh was built.
		for (int i = 0 ; i < _cachedMesh.vertexCount ; i++) tempColorArray[i].a = _alpha;

		_cachedMesh.colors							= tempColorArray;
	}
}
