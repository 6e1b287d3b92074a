using System;
using UnityEngine;
using Solmevio.Patterns;
using Pooks;



/// <summary>
/// Works with the gesture manager (Finger Gesture)
/// Calculate the games input (from FingerGesture to word)
/// </summary>
public class InputGameplayController : MonoBehaviour
{
	
	#region Constants

	public enum InputMethod
	{
		Drag,
		Swipe,
		Keyboard
	}

	//Define min axis value in order to update or not movement direction.
	private const float MinAxisMoveValue = 0.2f;
	
	#endregion

	#region ExposedProperties

	public DragRecognizer m_DragRecognizer;

	// Agregado para soporte de swipes
	public SwipeRecognizer m_SwipeRecognizer;

	//Defines if has to stop the move when the move is completed.
	public bool m_StopOnCompleteRequired;
	
	//Defines the current direction in which the movement is happening.
	public MovementDirection m_MovingDirection;

	#endregion

	#region Attributes

	//Define the minimun distance needed to move a unit.
	private float m_MinDistance;

	//The percent of the screen rather than the mouse drag.
	private float m_fDragScreenPercent = 0.03f;

	// Flag that represent when a drag move start, where the X or Y distance was > MinDistance
	private bool m_bDragStarted;

	//Flag that represent when and drag moved was completed and waiting for a new input.
	private bool m_bDragWaitingNext;

	private bool m_bUpdatingSwipe;

	//Define min distance so an input is considered a drag move.
	private bool m_bWaitMinDist = true;

	private float m_fStartPointX;

	private float m_fStartPointY;

	private float m_fEndPointX;

	private float m_fEndPointY;

	//Defines the last move done.
	private MovementDirection m_eLastMove = MovementDirection.NONE;

	private float m_fSliderValue;

	#endregion

	#region Events

	#region DragStart

	/// <summary>
	/// Occurs when a drag starts.
	/// </summary>
	public event Action<MovementDirection> OnDragStart;

	/// <summary>
	/// Invokes the OnDragStart event.
	/// </summary>
	/// <param name="eDir">E dir.</param>
	public void OnDragStartCallback(MovementDirection eDir)
	{
		if (OnDragStart != null)
		{
			OnDragStart(eDir);
		}
	}
	
	#endregion

	#region DragUpdate

	/// <summary>
	/// Occurs when a drag is updated.
	/// </summary>
	public event Action<MovementDirection, float> OnDragUpdate;

	/// <summary>
	/// Invokes the OnDragUpdate event.
	/// </summary>
	/// <param name="eDir">E dir.</param>
	/// <param name="fValue">F value.</param>
	public void OnDragUpdateCallback(MovementDirection eDir, float fValue)
	{
		if (OnDragUpdate != null)
		{
			OnDragUpdate(eDir, fValue);
		}
	}

	#endregion

	#region DragFinish

	/// <summary>
	/// Occurs when a drag finishes.
	/// </summary>
	public event Action<MovementDirection, bool, InputMethod> OnDragFinish;

	/// <summary>
	/// Invokes the OnDragFinish event.
	/// </summary>
	/// <param name="eDir">E dir.</param>
	/// <param name="bCompleted">If set to <c>true</c> b completed.</param>
	private void OnDragFinishCallback(MovementDirection eDir, bool bCompleted, InputMethod eInput)
	{
		if (OnDragFinish != null)
		{
			OnDragFinish(eDir, bCompleted, eInput);
		}

		if (bCompleted)
		{
			m_bUpdatingSwipe = false;
		}

		m_bDragStarted = false;
	}

	#endregion

	#region DragChanged

	/// <summary>
	/// Occurs when on drag changed direction.
	/// </summary>
	public event Action<MovementDirection> OnDragChangedDirection;

	/// <summary>
	/// Invokes the OnDragChangedDirection event.
	/// </summary>
	/// <param name="eDir">E dir.</param>
	private void OnDragChangedDirectionCallback(MovementDirection eDir)
	{
		if (OnDragChangedDirection != null)
		{
			OnDragChangedDirection(eDir);
		}
	}

	#endregion

	#endregion

	#region ExposedMethods

	/// <summary>
	/// Gets the min distance.
	/// </summary>
	/// <value>The min distance.</value>
	public float MinDistance
	{
		get { return m_MinDistance; }
	}

	/// <summary>
	/// Gets or sets the percent of the screen rather than the mouse drag.
	/// </summary>
	/// <value>The drag screen percent.</value>
	public float DragScreenPercent
	{
		get { return m_fDragScreenPercent; }
		set { m_fDragScreenPercent = value; }
	}

	/// <summary>
	/// Gets or sets define min distance so an input is considered a drag move.
	/// </summary>
	/// <value><c>true</c> if wait minimum dist; otherwise, <c>false</c>.</value>
	public bool WaitMinDist
	{
		get { return m_bWaitMinDist; }
		set { m_bWaitMinDist = value; }
	}

	#endregion

	#region UnityScriptMethods

	void Start()
	{
		//Nos suscribimos al evento de FN.
		m_DragRecognizer.OnGesture += m_DragRecognizer_OnGesture;
		if (m_SwipeRecognizer != null)
		{
			m_SwipeRecognizer.OnGesture += m_SwipeRecognizer_OnGesture;
		}

		// Settings from GameDefs override the defaults, and must be read before MinDistance is
		// computed from them.
		DragScreenPercent = SingletonClass<GameManager>.GetInstance().GameDefs.GetFloat("GameInputSensibility", DragScreenPercent);
		WaitMinDist = SingletonClass<GameManager>.GetInstance().GameDefs.GetBool("GameInputWaitMinDist", WaitMinDist);

		//Calcula el minimo ancho de arrastre.
		m_MinDistance = Screen.width * DragScreenPercent;
	}

	public void Update()
	{
		// Solution for test keyboard input. 
		// Recommend: Replacement for update when you have a lot of updates in the gameController.

		MovementDirection eMove = MovementDirection.NONE;

		float auxVertical = Input.GetAxis("Vertical");
		float auxHorizontal = Input.GetAxis("Horizontal");

		// Later checks overwrite earlier ones, so a horizontal key wins over a vertical one when
		// both are held.
		if (auxVertical > InputGameplayController.MinAxisMoveValue)
		{
			//Up.
			eMove = MovementDirection.UP;
		}

		if (auxVertical < -InputGameplayController.MinAxisMoveValue)
		{
			//Down.
			eMove = MovementDirection.DOWN;
		}

		if (auxHorizontal > InputGameplayController.MinAxisMoveValue)
		{
			//Right.
			eMove = MovementDirection.RIGHT;
		}

		if (auxHorizontal < -InputGameplayController.MinAxisMoveValue)
		{
			//Left.
			eMove = MovementDirection.LEFT;
		}

		//Siendo la última flecha presionada igual a la acción actual, no vuelvo a llamar al evento (no repito input).
		//Si el último es diferente de NONE y el input es diferente de NONE
		if (m_eLastMove != MovementDirection.NONE)
		{
			//Está moviendo.
			if (eMove == MovementDirection.NONE)
			{
				//Se solto la tecla.
				m_eLastMove = MovementDirection.NONE;
			}
		}
		else
		{
			//No esta moviendo.
			if (eMove != MovementDirection.NONE)
			{
				//Voy a mover hacia algun lugar.
				m_eLastMove = eMove;
				OnDragFinishCallback(eMove, true, InputMethod.Keyboard);
			}
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Manejador del evento.
	/// </summary>
	void m_SwipeRecognizer_OnGesture(SwipeGesture pGesture)
	{
		OnFinishSwipe(pGesture);
	}

	/// <summary>
	/// Manejador del evento.
	/// Se llama al evento cada vez que el FN se actualiza.
	/// Osea, cada vez que alguien mueve el dedo.
	/// </summary>
	/// <param name="pGesture">Gesture.</param>
	void m_DragRecognizer_OnGesture(DragGesture pGesture)
	{
		// After a drag or swipe finishes, input is ignored until a new gesture reaches its Started
		// phase.
		if (!CanProcessInput(pGesture))
		{
			return;
		}

		if (!m_bDragStarted)
		{
			if (IsValidDrag(pGesture))
			{
				OnStartDrag(pGesture);
			}
		}
		else if (pGesture.Phase == ContinuousGesturePhase.Ended)
		{
			OnFinishDrag(pGesture);
		}
		else
		{
			if (IsValidDrag(pGesture))
			{
				OnDragging(pGesture);
			}
		}
	}

	/// <summary>
	/// Called when a drag start.
	/// </summary>
	/// <param name="pGesture">Gesture.</param>
	void OnStartDrag(DragGesture pGesture)
	{
		//Antes de empezar chequeamos un par de condiciones
		if (!MayStartInput(pGesture))
		{
			return;
		}

		// The start marks a swipe as in progress, so a later swipe gesture may still send a finish
		// event.
		m_bUpdatingSwipe = true;
		m_bDragStarted = true;
		m_fSliderValue = 0f;

		// Calculo la distancia de movimiento.
		float fDistX = pGesture.TotalMove.x;
		float fDistY = pGesture.TotalMove.y;

		//Establezco los valores iniciales de los punteros.
		m_fStartPointX = pGesture.StartPosition.x;
		m_fStartPointY = pGesture.StartPosition.y;

		m_fEndPointX = pGesture.StartPosition.x;
		m_fEndPointY = pGesture.StartPosition.y;

		// The end point is one MinDistance from the start along the main axis; this span is what
		// the slider divides by.
		MovementDirection eDir = DefineDirection(fDistX, fDistY);
		m_MovingDirection = eDir;

		if (eDir == MovementDirection.RIGHT ||
				eDir == MovementDirection.LEFT)
		{
			// The sign keeps the end point on the side of the drag, e.g. start x=100, MinDistance
			// 30, moving left gives 70.
			m_fEndPointX = pGesture.StartPosition.x + (MinDistance * (Mathf.Sign(fDistX)));
		}
		else
		{
			m_fEndPointY = pGesture.StartPosition.y + (MinDistance * (Mathf.Sign(fDistY)));
		}

		OnDragStartCallback(m_MovingDirection);
	}

	/// <summary>
	/// Called when is dragging
	/// </summary>
	/// <param name="pGesture">Gesture.</param>
	void OnDragging(DragGesture pGesture)
	{
		//Calculo el valor del slider que va entre 0 y 1
		UpdateMoveSliderValue(pGesture);

		//Primero chequeo si se completo la jugada.
		if (IsMoveCompleted() && m_StopOnCompleteRequired)
		{
			OnFinishDrag(pGesture);
			return;
		}

		//Recalculo el movimiento X e Y.
		float fDistX = pGesture.Position.x - pGesture.StartPosition.x;
		float fDistY = pGesture.Position.y - pGesture.StartPosition.y;

		//Calculo la nueva direccion.
		MovementDirection eNextDir = DefineDirection(fDistX, fDistY);

		// no operation when dir are equals

		//si no hay direccion, no nos calentamos
		if (eNextDir != MovementDirection.NONE)
		{
			//Si encuentro que la dirección es diferente a la actual (cortando la jugada) comienzo a moverme para ese lao...
			if (eNextDir != m_MovingDirection)
			{
				// A new direction restarts the drag from the gesture start, which also resets the
				// slider and the end points.
				OnChangeMoveDirection(pGesture, eNextDir);
			}
		}

		OnDragUpdateCallback(m_MovingDirection, m_fSliderValue);
	}

	/// <summary>
	/// Is called when finish a drag gesture
	/// </summary>
	/// <param name="pGesture">Gesture.</param>
	void OnFinishDrag(DragGesture pGesture)
	{
		//Calculamos el progreso final de nuestro gesto, para saber si hay que conservar o descartar el gesto.
		UpdateMoveSliderValue(pGesture);

		bool bCompleted = true;
		// With WaitMinDist off, any drag counts as complete whatever distance it covered.
		if (WaitMinDist)
		{
			bCompleted = m_fSliderValue >= 1;
		}
		OnDragFinishCallback(m_MovingDirection, bCompleted, InputMethod.Drag);

		// Habilito nuevos input.
		m_bDragWaitingNext = true;

		if (bCompleted)
		{
			m_bUpdatingSwipe = false;
		}

		m_bDragStarted = false;
	}


	/// <summary>
	/// Is called when finish a drag gesture
	/// </summary>
	/// <param name="pGesture">Gesture.</param>
	void OnFinishSwipe(SwipeGesture pGesture)
	{
		//Una vez el usuario haya soltado el input (ya se llamo al OnFinishDrag)
		//No debo volver a enviar el evento Finish.

		if (m_bUpdatingSwipe)
		{
			//Convertimos el tipo de eventos de FN en mis eventos
			MovementDirection eDir = ToDirection(pGesture.Direction);

			if(eDir != MovementDirection.NONE)
			{
				OnDragFinishCallback(eDir, true, InputMethod.Swipe);
			}
		}

		// Habilito nuevos inputs.
		m_bDragWaitingNext = true;
		//Seteamos en false ya que no se usa mas el valor para nada y mientras, tenemos un input valido.
		m_bUpdatingSwipe = false;
		m_bDragStarted = false;
	}

	/// <summary>
	/// Called when on change move direction.
	/// </summary>
	void OnChangeMoveDirection(DragGesture pGesture, MovementDirection eMove)
	{
		OnStartDrag(pGesture);
		OnDragChangedDirectionCallback(m_MovingDirection);
	}

	/// <summary>
	/// Called when on check if can process input.
	/// </summary>
	/// <returns><c>true</c>, if can process input was caned, <c>false</c> otherwise.</returns>
	bool CanProcessInput(DragGesture pGesture)
	{
		//Si estamos esperando un frame nuevo lo chequeamos aqui (se usa para el swipe)
		if (m_bDragWaitingNext &&
				pGesture.Phase == ContinuousGesturePhase.Started)
		{
			m_bDragWaitingNext = false;
		}

		return !m_bDragWaitingNext;
	}


	/// <summary>
	/// Determines whether this instance is move completed.
	/// </summary>
	/// <returns><c>true</c> if this instance is move completed; otherwise, <c>false</c>.</returns>
	private bool IsMoveCompleted()
	{
		return m_fSliderValue >= 1;
	}

	/// <summary>
	/// Sets the slider value from 0..1 relative to where the gesture currently is.
	/// </summary>
	/// <param name="pGesture">Gesture.</param>
	private void UpdateMoveSliderValue(DragGesture pGesture)
	{
		if (m_MovingDirection == MovementDirection.NONE)
		{
			m_fSliderValue = 0;
		}
		else
		{
			if (m_MovingDirection == MovementDirection.RIGHT || m_MovingDirection == MovementDirection.LEFT)
				m_fSliderValue = pGesture.TotalMove.x / (m_fEndPointX - m_fStartPointX);
			else
				m_fSliderValue = pGesture.TotalMove.y / (m_fEndPointY - m_fStartPointY);

			m_fSliderValue = Mathf.Abs(m_fSliderValue);
		}
	}


	/// <summary>
	/// Called when on check valid drag
	/// Reviso si el movimiento es valido para comenzar a moverse (a tener en cuenta)
	/// </summary>
	/// <param name="pGesture">Gesture.</param>
	bool IsValidDrag(DragGesture pGesture)
	{
		return true;
	}

	/// <summary>
	/// Called when define direction.
	/// </summary>
	/// <param name="fDistanceX">F distance x.</param>
	/// <param name="fDistanceY">F distance y.</param>
	/// <returns>The direction.</returns>
	MovementDirection DefineDirection(float fDistanceX, float fDistanceY)
	{
		if (fDistanceX == fDistanceY)
		{
			return MovementDirection.NONE;
		}

		if (Mathf.Abs(fDistanceX) > Mathf.Abs(fDistanceY))
		{
			return fDistanceX > 0 ? MovementDirection.RIGHT : MovementDirection.LEFT;
		}
		return fDistanceY > 0 ? MovementDirection.UP : MovementDirection.DOWN;
	}


	/// <summary>
	/// Called when to convert to direction.
	/// Convierte del tipo de dato del swipe de FN al tipo de dato que ascilante acepta
	/// </summary>
	/// <param name="eGest">E gest.</param>
	MovementDirection ToDirection(FingerGestures.SwipeDirection eGest)
	{
		switch (eGest)
		{
			case FingerGestures.SwipeDirection.Right:
				return MovementDirection.RIGHT;

			case FingerGestures.SwipeDirection.Left:
				return MovementDirection.LEFT;

			case FingerGestures.SwipeDirection.Up:
				return MovementDirection.UP;

			case FingerGestures.SwipeDirection.Down:
				return MovementDirection.DOWN;
		}

		return MovementDirection.NONE;
	}

	

	/// <summary>
	/// Checks the touch/mouse input position is not on the HUD layer
	/// </summary>
	/// <returns><c>true</c> if position is not on HUD</returns>
	protected bool MayStartInput(DragGesture pGesture)
	{
		bool bMay;

		//Obtenemos la posicion actual y nos fijamos si hay un elemento del hud ahi.
		// conversión a pixels mobile
		Vector3 vecPosCam = Vector3.zero;

		vecPosCam.x += pGesture.StartPosition.x;
		vecPosCam.y += pGesture.StartPosition.y;

		Ray powRay = Camera.main.ScreenPointToRay (vecPosCam);
		
		bool didHit = Physics.Raycast (powRay, 879879f, 1 << LayerMask.NameToLayer("HudGamePlay"));
		
		if (didHit)
		{
			//Hay un elemento del hud ahi, o sea que no movemos.
		bMay = false;
			
		}
		else
		{
			//Si no hay nada del hud, o sea que movemos.
			bMay = true;
			
		}

		return bMay;
	}

	#endregion

}
