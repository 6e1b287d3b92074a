/*
 * Represents one board cell: it places itself on a grid from a coordinate, shows a seal rune whose
 * sprites and colours follow SealType, and steps through highlight states held in the highlighted
 * and marked flags. EnableHighlight and DisableHighlight move between those states, either
 * switching the rune objects directly or enabling the Animator to fire a trigger. A cell can also
 * carry a potion value to be delivered, shown by one of several sprites and checked by
 * PotionMatchDeliveryValue.
 */
using UnityEngine;
using System.Collections.Generic;
using Pooks;

public class Cell : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer m_pHighlightedRuneFX;
    [SerializeField]
    private SpriteRenderer m_pHighlightedRune;
	[SerializeField]
	private SpriteRenderer m_pRune;
	[SerializeField]
	private List<GameObject> potionToBeDeliveredSprite;

    [SerializeField]
    private Sprite m_pBlueSealSprite;
    [SerializeField]
    private Sprite m_pBlueSealSpriteHighlighted;
    [SerializeField]
    private Color m_pBlueSealSpriteHighlightedColor;

    [SerializeField]
    private Sprite m_pOrangeSealSprite;
    [SerializeField]
    private Sprite m_pOrangeSealSpriteHighlighted;
    [SerializeField]
    private Color m_pOrangeSealSpriteHighlightedColor;

    [SerializeField]
    private Sprite m_pCrimsonSealSprite;
    [SerializeField]
    private Sprite m_pCrimsonSealSpriteHighlighted;
    [SerializeField]
    private Color m_pCrimsonSealSpriteHighlightedColor;

    /// <summary>
    /// Kept off from Awake until a highlight trigger has to play, and switched off again when the
    /// plain rune is shown.
    /// </summary>
    private Animator animator;


    private bool highlighted;


    private bool marked;

    private PotionValue potionToBeDelivered = PotionValue.NON_VALUE;

    private Transform m_pCachedTransform;
    /// <summary>
    /// Looks up transform once and reuses the stored reference on later reads; CachedGameObject
    /// does the same for gameObject.
    /// </summary>
    public Transform CachedTransform
    {
        get
        {
            if (m_pCachedTransform == null)
            {
                m_pCachedTransform = transform;
            }

            return m_pCachedTransform;
        }
    }

    private GameObject m_pCachedGameObject;
    public GameObject CachedGameObject
    {
        get
        {
            if (m_pCachedGameObject == null)
            {
                m_pCachedGameObject = gameObject;
            }

            return m_pCachedGameObject;
        }
    }


    public bool Marked
    {
        get
        {
            return marked;
        }
        set
        {
            marked = value;
        }
    }

    public SealType SealType
    {
        get;
        set;
    }

    public bool Highlighted
    {
        get
        {
            return highlighted;
        }
        set
        {
            highlighted = value;
        }
    }

    public Coordinate Coordinates
    {
        get;
        set;
    }

    /// <summary>
    /// Every enable resets the cell to unhighlighted, marked and sealless, the state from which
    /// EnableHighlight takes its first step.
    /// </summary>
    private void OnEnable()
    {
        highlighted = false;
        marked = true;
        SealType = SealType.NONE;
    }

	private void Awake ()
	{
		potionToBeDelivered = PotionValue.NON_VALUE;

		animator = GetComponent<Animator>();
		animator.enabled = false;
	}

	/// <summary>
	/// Steps through three cases by the flags. From the reset state (highlighted false, marked
	/// true) a first call sets highlighted and shows the plain rune; a second call clears marked
	/// and fires the Highlight trigger; a third, with marked now false, clears both flags and hides
	/// both runes. The seal sprites are refreshed first so any shown rune matches SealType.
	/// </summary>
	public void EnableHighlight()
	{
        UpdateSeal();

        if ( ( highlighted == false ) && ( marked == true ) )
		{
			highlighted = true;

			m_pHighlightedRune.gameObject.SetActive( false );
			m_pRune.gameObject.SetActive( true );

			animator.enabled = false;
		}
		else if ( ( highlighted == true ) && ( marked == true ) )
		{
			marked = false;
			animator.enabled = true;
			gameObject.GetComponent<Animator>().SetTrigger( "Highlight" );
		}
		else
		{
			marked = false;
			highlighted = false;
			m_pRune.gameObject.SetActive( false );
			m_pHighlightedRune.gameObject.SetActive( false );
		}
	}

	public void DisableHighlight()
	{
		// Only a highlighted cell plays the DisableHighlight trigger; it is left highlighted and
		// marked, the state in which the next EnableHighlight fires Highlight again.
		if( highlighted == true ) 
		{
			marked = true;
			highlighted = true;
			
			animator.enabled = true;
			gameObject.GetComponent<Animator>().SetTrigger( "DisableHighlight" ); 
		}

        UpdateSeal();
	}

	public void SetPosition( Coordinate coordinate, Vector3 referencePosition, float tileSize )
	{
		Coordinates = coordinate;

		Vector3 position = referencePosition;
		
		position.x += Coordinates.Column * tileSize;
		position.y -= Coordinates.Line * tileSize;
		
        transform.position = position;
	}
	
	public void EnableDeliveryMark(PotionValue potionValue)
	{
		potionToBeDelivered = potionValue;
		
		// Turns on only the sprite whose index equals the potion value's integer and turns off the
		// rest; null entries are skipped, and a value with no matching index leaves every sprite
		// off.
		for(int i = 0; i < potionToBeDeliveredSprite.Count; i++)
		{
			if(potionToBeDeliveredSprite[i] != null)
			{
				potionToBeDeliveredSprite[i].SetActive( i == (int)(potionValue) );
			}
		}
	}
	
	public bool PotionMatchDeliveryValue(PotionValue value) 
	{
		return value == potionToBeDelivered;
	}

    /// <summary>
    /// ORANGE and CRIMSON get their own sprites; every other SealType, NONE included, falls back to
    /// the blue set. The highlighted rune and its FX always share one sprite and colour.
    /// </summary>
    private void UpdateSeal()
    {
        switch( SealType )
        {
            case SealType.ORANGE:
                m_pRune.sprite = m_pOrangeSealSprite;
                m_pHighlightedRune.sprite = m_pOrangeSealSpriteHighlighted;
                m_pHighlightedRune.color = this.m_pOrangeSealSpriteHighlightedColor;
                m_pHighlightedRuneFX.sprite = m_pOrangeSealSpriteHighlighted;
                m_pHighlightedRuneFX.color = this.m_pOrangeSealSpriteHighlightedColor;
                break;
            case SealType.CRIMSON:
                m_pRune.sprite = m_pCrimsonSealSprite;
                m_pHighlightedRune.sprite = m_pCrimsonSealSpriteHighlighted;
                m_pHighlightedRune.color = this.m_pCrimsonSealSpriteHighlightedColor;
                m_pHighlightedRuneFX.sprite = m_pCrimsonSealSpriteHighlighted;
                m_pHighlightedRuneFX.color = this.m_pCrimsonSealSpriteHighlightedColor;
                break;
            default:
                m_pRune.sprite = m_pBlueSealSprite;
                m_pHighlightedRune.sprite = m_pBlueSealSpriteHighlighted;
                m_pHighlightedRune.color = this.m_pBlueSealSpriteHighlightedColor;
                m_pHighlightedRuneFX.sprite = m_pBlueSealSpriteHighlighted;
                m_pHighlightedRuneFX.color = this.m_pBlueSealSpriteHighlightedColor;
                break;
        }
    }
}
