/*
 * Drives the bunny's Animator through a Wait bool and a Start trigger. Each frame that moving is
 * false, it asks the camera's MovementController to check the finish hole; moving is never set in
 * this file.
 */
using UnityEngine;

public class CharacterAnimator : MonoBehaviour
{
    public bool moving;
    private MovementController movementController;

    void Start()
    {
        movementController = Camera.main.GetComponent<MovementController>();
    }

    public void ChangePlayerState(bool waiting)
    {
        GetComponent<Animator>().SetBool("Wait", waiting);
    }

    public void StartAnimation()
    {
        GetComponent<Animator>().SetTrigger("Start");
    }

    void Update()
    {
        //after the walk the bunny drops into the exit hole
        if (!moving)
        {
            movementController.CheckFinishHole();
        }
    }
}
