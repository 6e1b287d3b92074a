using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Patterns;

namespace Pooks
{
	/// <summary>
	/// Splash that shows the level goal. Show picks one of four content groups by game mode, then
	/// runs the callback after the popup hides.
	/// </summary>
	public class PopupObjective : MonoBehaviour
	{
		#region
		[SerializeField]
		private tk2dTextMesh textLabel;

		[Header("Score Content Objects")]
		[SerializeField]
		private GameObject contentScore;
		[SerializeField]
		private tk2dTextMesh textScoreLeft;
		[SerializeField]
		private tk2dTextMesh textScoreValue;
		[SerializeField]
		private tk2dTextMesh textScoreRight;

		[Header("Combination Content Objects")]
		[SerializeField]
		private GameObject contentCombination;
		[SerializeField]
		private tk2dTextMesh textCombination;
		[SerializeField]
		private GameObject combinationInfoPrefab;
		[SerializeField]
		private Transform combinationInfoContainer;
		[SerializeField]
		private float combinationInfoSpacement;
		private List<GameObject> combinationInfoList;

		[Header("Runes Content Objects")]
		[SerializeField]
		private GameObject contentRunes;
		[SerializeField]
		private tk2dTextMesh textRunes;

		[Header("Normal Content Objects")]
		[SerializeField]
		private GameObject contentNormal;
		[SerializeField]
		private tk2dTextMesh textNormal;
		#endregion

		[SerializeField]
		private float animationTime = 1.5f; 
		[SerializeField]
		private float displayTime = 2.0f;
		[SerializeField]
		private float displayDelay = 0.5f;
		[SerializeField]
		private float textSpacement = 10; // Spacement between the score text objects

		private Animator animator;
		private Action callback;
		private bool visible = false;

		private void Start ()
		{
			animator = GetComponent<Animator>();
			// Starts at zero scale so nothing is visible until the "Forward" animation runs.
			transform.localScale = Vector3.zero;
		}

		public void Show( GameMode pGameMode, Action pCallback )
		{			
			// Modes not listed here keep whatever content the previous Show left active.
			switch( pGameMode.Id )
			{
                case GameModeId.ELIMINATE_POTIONS:
                case GameModeId.DECOMPOSITION:
                    setupNormalContent( pGameMode );
					break;
				case GameModeId.SCORE:
				case GameModeId.GIVE_AND_TAKE:
				case GameModeId.MADNESS:
                case GameModeId.DOUBLE_COMBINATIONS:
					setupScoreContent( pGameMode );
					break;
				case GameModeId.COMBINATIONS:
					setupCombinationsContent( pGameMode );
					break;
				case GameModeId.PAINT_BOARD:
					setupRunesContent();
					break;
                case GameModeId.DELIVER_POTION:
                case GameModeId.ENDLESS:
                case GameModeId.POTIONS_ON_BOARD:
                    // These modes have no splash. The callback runs at once and the method returns
                    // before the callback is stored, so SendCallback never fires it a second time.
                    gameObject.SetActive( false );

                    if (pCallback != null)
					{
						pCallback();
						pCallback = null;
					}
					
					return;

                case GameModeId.UNFREEZE:
                     SetupUnfreezeContent();
                     break;
			}

            // A custom popup stays open until Close, which calls Hide, which invokes SendCallback
            // with this stored callback.
            if ( m_bCustom ) // Se tiver usando o show custom, guarda o callback pra chamar no Close()
            {
                callback = pCallback;
            }
            else
            {
                gameObject.SetActive( true );

                transform.localScale = Vector3.zero;

                callback = pCallback;

                // Show the popup after set it up
                Invoke( "PlayAnimation", displayDelay );
            }
		}

		private void PlayAnimation()
		{ 
			SoundManager.PlayBookPageTurns();
            SoundManager.PlayObjectIn( 0.5f );

			animator.SetTrigger("Forward");
			visible = true;

            // Custom popups never auto-hide. Only Close dismisses them.
            if ( !m_bCustom )
                StartCoroutine( HideCoroutine( animationTime + displayTime ) );
		}

		private void Hide()
		{
			SoundManager.PlayObjectOut();
			SoundManager.PlayBookPageTurns( 0.5f );

            visible = false;
			animator.SetTrigger("Backward");

			// The callback waits out the "Backward" animation, so the next step starts after the
			// popup is gone.
			Invoke( "SendCallback", animationTime );
		}

		/// <summary>
		/// Waits the specified time and, if the settings require it, waits for player input before closing the pop-up.
		/// </summary>
		/// <param name="fDelay">The delay.</param>
		/// <returns></returns>
		private IEnumerator HideCoroutine(float fDelay)
		{
			yield return new WaitForSeconds( fDelay );

			bool bRequireTouch = false;
			if( SingletonClass<GameManager>.HasInstance() &&
			    SingletonClass<GameManager>.GetInstance().GameDefs != null )
			{
				GameSettingsData pSettings = SingletonClass<GameManager>.GetInstance().GameDefs;
				bRequireTouch = pSettings.GetBool("RequireTouchObjective", false);
			}

			if( bRequireTouch )
			{
				// Waits for a mouse release or an "Ok" axis press that is not over an NGUI
				// element, checked again every frame.
				while( !HasTouch() || !MayContinueInput() )
				{
					yield return null;
				}
			}

			Hide();
		}

		private bool HasTouch()
		{
            return ( Input.GetMouseButtonUp( 0 ) || Input.GetAxis( "Ok" ) > 0.1f );
		}

		/// <summary>
		/// Check if the game may continue after receiving input.
		/// For example, the game may choose to continue only if the player has tapped elswhere in the game.
		/// If so, prevent the game from counting taps on UI elements.
		/// </summary>
		/// <returns><c>true</c> if the input is not over a UI element; <c>false</c> otherwise.</returns>
		protected virtual bool MayContinueInput()
		{
			return !UICamera.isOverUI;
		}

		private void SendCallback()
		{
			if (callback != null)
			{
				callback();
			}

			// Cleared after the call so a later SendCallback cannot repeat it.
			callback = null;
			gameObject.SetActive( false );
		}

		private void setContent( GameObject content )
		{
			// Exactly one content group stays active. Passing null hides all four.
			contentScore.SetActive(contentScore == content);
			contentCombination.SetActive(contentCombination == content);
			contentRunes.SetActive(contentRunes == content);
			contentNormal.SetActive(contentNormal == content);
		}

		private void setupNormalContent( GameMode pGameMode )
		{
			setContent( contentNormal );
			textNormal.text = StringTable.GetText( pGameMode.Id.ToString() );
		}

		public void SetNormalText( string sText )
		{
			textNormal.text = sText;
		}

        private void SetupUnfreezeContent()
        {
            setContent( contentNormal );
            textNormal.text = StringTable.GetText( "OBJECTIVE_SPLASH_UNFREEZE" );
        }

		private void setupScoreContent( GameMode pGameMode )
		{
			setContent( contentScore );
			textScoreLeft.text = StringTable.GetText("OBJECTIVE_SPLASH_SCORE_TEXT_LEFT");
			textScoreValue.text = pGameMode.GetGoal().ToString();
			textScoreRight.text = StringTable.GetText("OBJECTIVE_SPLASH_SCORE_TEXT_RIGHT");

			centralizeScoreContent();
		}

		private void centralizeScoreContent()
		{
			Vector3 vTemp = textScoreValue.transform.localPosition;
			// Lays the three texts out left to right, then centres them. For example, left width
			// 120 and spacing 10 put the value at x=130. A value width of 40 puts the right text
			// at 180. A right width of 60 makes the total 240, so the content moves to x=-120.
			vTemp.x = textScoreLeft.GetEstimatedMeshBoundsForString( textScoreLeft.text ).size.x + textSpacement;
			textScoreValue.transform.localPosition = vTemp;

			vTemp = textScoreRight.transform.localPosition;
			vTemp.x = textScoreValue.transform.localPosition.x;
			vTemp.x += textScoreValue.GetEstimatedMeshBoundsForString( textScoreValue.text ).size.x + textSpacement;
			textScoreRight.transform.localPosition = vTemp;

			float fContentWidth = textScoreRight.transform.localPosition.x + textScoreRight.GetEstimatedMeshBoundsForString( textScoreRight.text ).size.x;
			vTemp = contentScore.transform.localPosition;
			vTemp.x = -fContentWidth / 2;
			contentScore.transform.localPosition = vTemp;
		}

		private void setupCombinationsContent( GameMode gameMode )
		{
			// Entries from an earlier Show are destroyed before the list is rebuilt.
			if( combinationInfoList != null )
			{
				ClearCombinationInfoContainer();
			}
			else
			{
				combinationInfoList = new List<GameObject>();
			}

			setContent( contentCombination );
			textCombination.text = StringTable.GetText("OBJECTIVE_SPLASH_COMBINATIONS");


			// Assumes the COMBINATIONS mode object is a Combinations instance. Any other type
			// throws InvalidCastException here.
			Combinations pGameMode = (Combinations)gameMode;
			// The start x is minus half of count times spacing. With 3 pairs and spacing 100 the
			// start is -150, and the entries sit at -150, -50 and 50.
			float fPositionX = pGameMode.CombinationAmountPairs.Count * combinationInfoSpacement;
			fPositionX = -fPositionX / 2;
			int iIndex = 0;

			foreach( PotionValue key in pGameMode.CombinationAmountPairs.Keys )
			{
				int value = pGameMode.CombinationAmountPairs[ key ];
				GameObject combinationInfo = (GameObject)GameObject.Instantiate( combinationInfoPrefab );
				combinationInfoList.Add(combinationInfo);

				combinationInfo.GetComponent<CombinationInfo>().Setup( key, value );
				// The parent is set before the local position and scale, so those values are
				// relative to the container.
				combinationInfo.transform.parent = combinationInfoContainer;

				Vector3 position = Vector3.zero;
				position.x = fPositionX + iIndex * combinationInfoSpacement;
				combinationInfo.transform.localPosition = position;
				combinationInfo.transform.localScale = Vector3.one;

				iIndex++;
			}
		}

		private void ClearCombinationInfoContainer()
		{
			foreach( GameObject item in combinationInfoList )
			{
				GameObject.Destroy(item.gameObject);
			}
			combinationInfoList.Clear();
		}

		private void setupRunesContent()
		{
			setContent( contentRunes );
			textRunes.text = StringTable.GetText("OBJECTIVE_SPLASH_PAINT");
		}

		#region CUSTOM / HOTFIX

		/// <summary>
		/// Set by the custom Show and cleared by Close. While it is true, Show(GameMode) only
		/// stores the callback.
		/// </summary>
		protected bool m_bCustom = false; // Indica que o popup eh controlado por código externo
		public void Show( string sText, bool bNoAnimation = false ) // Show custom, texto livre e controlado por código externo, sem trigger de animação
		{
			// desativando o texto de "toque para continuar" no caso de hotfix ou outro popup custom
            m_bCustom = true;

            // trava input
            GameBoard.Instance.DisableInput();

			// destroy
			if( this == null ) return;

			// get object "_dyn_TOUCH"
			tk2dTextMesh mui_textTouch = gameObject.transform.FindChild( "_dyn_TOUCH" ).GetComponent<tk2dTextMesh>();
			if( mui_textTouch != null ) mui_textTouch.gameObject.SetActive( false );

			// texto padrão
			if( !string.IsNullOrEmpty( sText ) )
			{
				setContent( contentNormal );
				textNormal.text = sText;
			}
				
			// aclopa o trigger de animação
            gameObject.SetActive( true );

			if( bNoAnimation ) // sem animação
			{
				transform.localScale = Vector3.one;
				PlayAnimation();
				// A very high speed makes the animator reach the end of "Forward" almost at once.
				animator.speed = 9999; // para já
			}
			else // caso contrário, chama a animação
			{
				animator.speed = 1;
				
				// Stops repeated custom Show calls from scheduling PlayAnimation more than once.
				// Close resets the flag.
				if( m_bAlreadyInvoking == false )
				{
					m_bAlreadyInvoking = true;
					transform.localScale = Vector3.zero;
					
					// Show the popup after set it up
					Invoke( "PlayAnimation", displayDelay );
				}
			}
		}
		protected bool m_bAlreadyInvoking = false;
		/// <summary>
		/// Does nothing unless a custom Show is active. It re-enables the board input that the
		/// custom Show disabled.
		/// </summary>
		public void Close() // Só pra controle do popup custom
		{
			if( m_bCustom )
			{
				// destroy
				if( this == null ) return;

				// volta a velocidade do animator
				animator.speed = 1;

				// chama a animação normal de hide e callback
				Hide();

				// libera os inputs
				GameBoard.Instance.EnableInput();

				m_bAlreadyInvoking = false;
				m_bCustom = false;
			}
		}

		#endregion
	}
}
