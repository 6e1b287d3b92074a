/*
 * Turns a ring of world objects about the Y axis in steps of 120 degrees when the player swipes
 * left or right, and keeps each world turned toward the camera. Start records each world's
 * position so that Reset can put the worlds back, and OnDisable also runs Reset. A swipe starts an
 * iTween rotation of this object and changes the world index at once. canDrag then blocks further
 * swipes until iTween calls CompletedRotation at the end of the turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Carousel : MonoBehaviour
{
    [SerializeField]
    private GameObject carouselCamera;

    [SerializeField]
    private List<GameObject> worlds = new List<GameObject>();
    /// <summary>
    /// Filled in Start in the same order as worlds. Reset reads both lists by the same index, so
    /// worlds must not change count after Start.
    /// </summary>
    private List<Vector3> worldsPosition = new List<Vector3>();


    #region Implementation 

    private int actualWorld = 1; // One is by default. From right to left counting, the 1 is the second element.
    /// <summary>
    /// Cleared when a rotation starts and set again only by CompletedRotation, so a swipe made
    /// during a turn is dropped rather than queued.
    /// </summary>
    private bool canDrag = true;

    #region MonoBehaviour

    private void Start()
    {
        for (int i = 0; i < worlds.Count; i++)
        {
            worlds[i].transform.LookAt(carouselCamera.transform);
        }

        for (int i = 0; i < worlds.Count; i++)
        {
            worldsPosition.Add(worlds[i].transform.position);
        }

        ControlEnabled = true;
    }

    private void Update()
    {
        // Repeated every frame because rotating the carousel moves the worlds, which would
        // otherwise turn away from the camera.
        for (int i = 0; i < worlds.Count; i++)
        {
            worlds[i].transform.LookAt(carouselCamera.transform);
        }
    }

    #endregion

    #region Private Methods

    private void RotateCarouselToTheLeft()
    {
        if (canDrag)
        {
            canDrag = false;
            Hashtable ht = new Hashtable();
            float time = 1;

            ht.Add("target", this.gameObject);
            // Adds 120 degrees on Y to the current rotation, so three swipes in the same direction
            // make a full turn.
            ht.Add("amount", new Vector3(0, 120, 0));
            ht.Add("time", time);
            ht.Add("easetype", iTween.EaseType.easeOutCubic);
            ht.Add("oncomplete", "CompletedRotation");
            ht.Add("oncompletetarget", this.gameObject);

            iTween.RotateAdd(this.gameObject, ht);
            NextWorld("Left");
        }
    }

    private void RotateCarouselToTheRight()
    {
        if (canDrag)
        {
            canDrag = false;
            Hashtable ht = new Hashtable();
            float time = 1;

            ht.Add("target", this.gameObject);
            ht.Add("amount", new Vector3(0, -120, 0));
            ht.Add("time", time);
            ht.Add("easetype", iTween.EaseType.easeOutCubic);
            ht.Add("oncomplete", "CompletedRotation");
            ht.Add("oncompletetarget", this.gameObject);

            iTween.RotateAdd(this.gameObject, ht);
            NextWorld("Right");
        }
    }

    private void CompletedRotation()
    {
        canDrag = true;
    }

    #endregion

    #region Finger Gestures (Delegates)

    private void OnSwipe(SwipeGesture gesture)
    {
        switch (gesture.Direction)
        {
            case FingerGestures.SwipeDirection.Right:
                RotateCarouselToTheRight();
                break;
            case FingerGestures.SwipeDirection.Left:
                RotateCarouselToTheLeft();
                break;
            case FingerGestures.SwipeDirection.Up:
                break;
            case FingerGestures.SwipeDirection.Down:
                break;
            default:
                break;
        }
    }

    #endregion

    public bool ControlEnabled { get; set; }

    #endregion

    #region Private Methods

    /// <summary>
    /// Wraps the index over 0..2. From 1, Left gives 2 and then 0, and Right gives 0 and then 2.
    /// Any other direction string leaves the index unchanged.
    /// </summary>
    private void NextWorld(string direction)
    {
        switch (direction)
        {
            case "Right":
                if (actualWorld > 0)
                {
                    actualWorld = (actualWorld - 1);
                }
                else
                {
                    actualWorld = 2; // Last world!
                }
                break;
            case "Left":
                if (actualWorld < 2)
                {
                    actualWorld = (actualWorld + 1);
                }
                else
                {
                    actualWorld = 0; // First world!
                }
                break;
            default:
                break;
        }
    }
    public void Reset()
    {
        for (int i = 0; i < worlds.Count; i++)
        {
            worlds[i].transform.position = worldsPosition[i];
        }
    }
    private void OnDisable()
    {
        Reset();
    }

    #endregion
}
