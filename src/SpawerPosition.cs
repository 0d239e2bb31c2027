/*
 * Hands out spawn positions from the spot transforms in random order without repeats. Awake places
 * the spawner 1.5 screen heights up and fills the pool, which refills once it is emptied.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawerPosition : MonoBehaviour {

	[SerializeField] private Transform[] _spots;
	private List<Vector3> _availablePos;

	private void Awake ()
	{
		Vector3 pos = Vector3.up * Screen.height * 1.5f;
		Vector3 ws = Camera.main.ScreenToWorldPoint (pos);
		ws.x = ws.z = 0;
		transform.position = ws;
		_availablePos = new List<Vector3> ();
		// Runs after the move, so the stored positions are read from the spots as they stand after
		// it.
		ResetAll ();

    }

	public void ResetAll()
	{
		_availablePos.Clear ();

		foreach (Transform t in _spots) 
		{
			_availablePos.Add (t.position);
		}
	}

	public Vector3 GivePos()
	{
		int index = Random.Range (0, _availablePos.Count);
		Vector3 p = _availablePos [index];
		_availablePos.RemoveAt (index);
		if (_availablePos.Count == 0)
		{
			ResetAll ();
		}
		return p;
	}
}
