/*
 * Copies a Dot's near, alive and virus state onto a tutorial animator each frame.
 * DestroyAnimationEnd removes the object.
 */
using UnityEngine;

public class TutoDot : MonoBehaviour
{
    [SerializeField] private Dot _dot;
    [SerializeField] private Animator _animator;
   
    void Update ()
    {
        _animator.SetBool("absorb", _dot.playerNear);
        _animator.SetBool("end", !_dot.Alive);
        _animator.SetBool("virus", _dot.IsVirus);
    }

    public void LaunchDestroy()
    {
        _animator.SetTrigger("Destroy");
    }

    public void DestroyAnimationEnd()
    {
        Destroy(gameObject);
    }
}
