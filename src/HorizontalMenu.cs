/*
 * Pages through a row of books by sliding this object 800 units sideways for each left or right
 * swipe, with no wrap-around at either end. Init must run first because it stores the list and its
 * count, and the left move is refused while that count is zero. canDrag is cleared when a move
 * starts and set again by iTween's CompletedMovement callback, so swipes made during a move are
 * ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HorizontalMenu : Singleton<HorizontalMenu>
{
    private List<GameObject> books = new List<GameObject>();
    private List<Vector3> booksPosition = new List<Vector3>();
    /// <summary>
    /// Set only by Init, and used as the upper bound of the one-based page index.
    /// </summary>
    private int totalWorld = 0;

    #region Implementation 

    private int actualWorld = 1; // One is by default. From right to left counting, the 1 is the second element.
    private bool canDrag = true;

    #region Public Methods

    public void Init(List<GameObject> booksList)
    {
        this.books = booksList;
        totalWorld = booksList.Count;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Allowed only while actualWorld is below totalWorld. With three books the index goes from 1
    /// to 2 to 3, and a third left swipe is refused, leaving x at -1600 from where it started.
    /// </summary>
    private void MoveWorldsToTheLeft()
    {
        if (actualWorld < totalWorld && canDrag)
        {
            canDrag = false;
            Hashtable ht = new Hashtable();
            float time = 1;

            ht.Add("target", this.gameObject);
            ht.Add("x", -800f);
            ht.Add("time", time);
            ht.Add("easetype", iTween.EaseType.easeOutCubic);
            ht.Add("oncomplete", "CompletedMovement");
            ht.Add("oncompletetarget", this.gameObject);

            iTween.MoveAdd(this.gameObject, ht);
            NextWorld("Left");
        }
    }

    /// <summary>
    /// Refused at page 1, so the row can never move to the right of its starting place.
    /// </summary>
    private void MoveWorldsToTheRight()
    {
        if (actualWorld > 1 && canDrag)
        {
            canDrag = false;
            Hashtable ht = new Hashtable();
            float time = 1;

            ht.Add("target", this.gameObject);
            ht.Add("x", 800f);
            ht.Add("time", time);
            ht.Add("easetype", iTween.EaseType.easeOutCubic);
            ht.Add("oncomplete", "CompletedMovement");
            ht.Add("oncompletetarget", this.gameObject);

            iTween.MoveAdd(this.gameObject, ht);
            NextWorld("Right");
        }
    }

    private void CompletedMovement()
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
                MoveWorldsToTheRight();
                break;
            case FingerGestures.SwipeDirection.Left:
                MoveWorldsToTheLeft();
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
    /// Does no bounds check of its own, and relies on the move methods having checked the index
    /// before they move.
    /// </summary>
    private void NextWorld(string direction)
    {
        switch (direction)
        {
            case "Right":
                actualWorld = (actualWorld - 1);
                break;
            case "Left":
                actualWorld = (actualWorld + 1);
                break;
            default:
                break;
        }
    }
    #endregion

    #region MonoBehaviour

    private void Update()
    {
        
    }

    #endregion
}
