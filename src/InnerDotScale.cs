/*
 * Scales this object uniformly to the reference transform's x scale plus an offset, never below
 * zero.
 */
using UnityEngine;

public class InnerDotScale : MonoBehaviour {
    [SerializeField] private Transform _refSize;
    private float _newScale;
    [SerializeField] private bool _allwayAnimate;
    [SerializeField] private float _offSet = -0.5f;

    void Start()
    {
        SetScale();
        // When dots change size, updates every frame so the inner sprite follows the outer one.
        if (GameManager.instance.dotChangeSize == true && _allwayAnimate == false)
        {
            _allwayAnimate = true;
        }
    }

    void Update () {
		if (_allwayAnimate == true)
        {
            SetScale();
        }
	}

    void SetScale()
    {
        // Example: a reference scale of 2 with the default offset of -0.5 gives 1.5; a reference
        // of 0.3 gives 0.
        _newScale = _refSize.localScale.x + _offSet;
        if (_newScale <= 0)
            _newScale = 0;
        transform.localScale = Vector3.one * _newScale;
    }
}
