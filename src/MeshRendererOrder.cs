/*
 * On Start, copies the serialized sorting order onto the mesh renderer and sets its sorting layer
 * ID.
 */
using UnityEngine;

public class MeshRendererOrder : MonoBehaviour {

	[SerializeField] private MeshRenderer _mesh;
	[SerializeField] private int _sortingOrder;

	private void Start()
	{
		_mesh.sortingOrder = _sortingOrder;
		_mesh.sortingLayerID = 1;
	}
}
