/*
 * Runs an in-game level editor from Unity mouse input. Each frame, Update reads the left button. A
 * short press and release on the same raycast hit selects an object. A press inside a handle
 * rectangle of the selection starts a move, rotate or scale drag, and the drag ends by refreshing
 * the level data and saving it. SpawnPrefab starts dragging a preview copy with its colliders and
 * rigidbodies stripped, and DropPrefab instantiates the real prefab on release and destroys the
 * preview. Ground and ceiling tiles form a chain along local z, so inserting, deleting or resizing
 * one shifts the later tiles through ShiftTiles. Initialize must be called first, because Update
 * returns early while levelCamera is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelEditor : MonoBehaviour 
{
	/// <summary>
	/// Overlap used when chaining tiles. A new tile starts this far before the previous tile's end.
	/// ShiftTiles' threshold adds the same amount so the tile at the pivot itself is not moved.
	/// </summary>
	private static float 	zPositionEpsilon = 0.01f;
	/// <summary>
	/// Maximum seconds between press and release for a release over empty space to deselect. It is
	/// static, so the iPhone value set in Awake stays in effect for later instances.
	/// </summary>
	private static float	clickThreshold = 0.3f;
	private static float	clickThresholdiPad = 0.6f;
	
	/// <summary>
	/// Fractions of screen width and height that OnGUI uses as its GUI group. The group starts at
	/// the left edge and at a top offset of (1 - y) of the screen height. Awake swaps in the 16:9
	/// or 16:10 pair.
	/// </summary>
	private static Vector2	guiClipRegion = new Vector2( 0.90136f, 0.84375f );
	private static Vector2	guiClipRegion16x9 = new Vector2( 0.919f, 0.824f );
	private static Vector2	guiClipRegion16x10 = new Vector2( 0.91f, 0.824f );

	/// <summary>
	/// Lower limit applied to a ground or ceiling tile's ScaledLength while it is being scaled.
	/// </summary>
	private static float minimumGroundTileScaledLength = ( 2.0f );
	
	// Level to change
	private Camera			levelCamera;
	private Camera			hudCamera;
	private LevelObject 	levelObj;
	private Level			level;
	
	// Exposed to the world
	public States			state;
	public ScaleStates		scaleState;
	
	private Transform		levelT;
	
	/// <summary>
	/// The preview instance that follows the mouse. SpawnPrefab sets it, and DropPrefab clears it
	/// on its HUD-cancel path and after a recognised tag.
	/// </summary>
	private Transform		draggedT;
	private string			draggedTag;
	/// <summary>
	/// The level's direct child that owns the clicked object. Every handle-rect getter returns an
	/// empty rect while this is null.
	/// </summary>
	private Transform		selectedT;
	private string			selectedTag;
	private Renderer[] 		selectedRenderers;
	/// <summary>
	/// World bounds of the selected mesh renderers. They are recomputed on every move, rotate or
	/// scale frame so the handle rects follow the object.
	/// </summary>
	private Bounds 			selectedBounds;
	
	private Vector3 		startingPosition = Vector3.zero;
	private Quaternion		startingRotation = Quaternion.identity;
	private Vector3			startingScale = Vector3.zero;
	/// <summary>
	/// Half-thickness in pixels of the scale handle strips; Awake raises it to 8 on iPad.
	/// </summary>
	private float 			scaleRectExtent = 2.0f;
	/// <summary>
	/// Sign (+1 or -1) of the mouse position relative to the selection's screen centre on each
	/// axis. AnyScaleAreaContainsMouse sets it, and it flips the scale direction when a left or
	/// lower handle is dragged.
	/// </summary>
	private Vector2			scaleMultipliers;
	private	Vector3			startingCenter;
	/// <summary>
	/// Scale change per world unit of mouse distance from the centre, fixed at scale start.
	/// </summary>
	private Vector2			scalePerWorldUnit;
	/// <summary>
	/// Degrees of rotation about local x per pixel of horizontal drag.
	/// </summary>
	private float 			rotationPerPixel = 1.0f;
	
	/// <summary>
	/// Local transforms of rigidbody children, captured at drag start and re-applied every drag
	/// frame so those children keep their pose relative to the parent.
	/// </summary>
	private Dictionary<Rigidbody, TransformData> childRbTransformData;
	
	// Control what can be done to something selected
	private bool 			moveAllowed;
	private bool 			rotateAllowed;
	private bool 			scaleAllowed;
	private bool 			scaleYAllowed;

	// Misc
	public Texture2D 		deleteTexture;
	public GUISkin			levelEditorSkin;
	/// <summary>
	/// The prefab asset that DropPrefab instantiates again. The dragged preview itself is always
	/// destroyed.
	/// </summary>
	private GameObject 		lastSpawnedPrefab;
	/// <summary>
	/// Transform hit at mouse-down. Mouse-up compares its own hit with this one to decide whether
	/// the click selects.
	/// </summary>
	private Transform		clickedOnT;
	/// <summary>
	/// Flipped on every obstacle spawn, so consecutive obstacles alternate between depth -0.5 and
	/// -1.0. randomDecoXEpsilon does the same for decorations.
	/// </summary>
	private bool 			randomObstacleXEpsilon;
	private bool 			randomDecoXEpsilon;
	
	/// <summary>
	/// Screen strips at the ends of visible tiles. SpawnPrefab builds them for ground or ceiling
	/// drags, DropPrefab hit-tests them, and DropPrefab clears them.
	/// </summary>
	private List<GroundEdge>	groundEdges;
	public float				edgeRectangleExtent;
	public Texture2D 			dashedLineTexture;
	public Texture2D 			activeDashedLineTexture;
	public Texture2D 			rotateTexture;
	
	// Audio
	public AudioClip dropSound;
	public AudioClip clickSound;
	public AudioClip cancelDropSound;
	
	// Mouse state
	private Vector3 mousePos;
	private Vector3 mouseClickStartPos;
	private float 	mouseClickStartTime;
	
	// Dashed Box
	private Texture2D 	dashTopLeft;
	private Texture2D 	dashTopRight;
	private Texture2D 	dashBottomRight;
	private Texture2D 	dashBottomLeft;
	private Texture2D 	dashPixel;
	public int 			dashCornerSize;
	public int 			dashLineHeight;
	public int 			dashLineSpaceHeight;
		
	// Cursor Info
	private float 		cursorAngle;
	private Texture2D 	cursorTexture;
	public Texture2D 	cursorPanTexture;
	public Texture2D 	cursorMoveTexture;
	public Texture2D 	cursorRotateTexture;
	public Texture2D	cursorScaleTexture;
	
	public GameObject babyMarkerPrefab;
	
	public static LevelEditor singleton;
	/// <summary>
	/// True when the last press began while a drag was active or over a HUD collider.
	/// </summary>
	public bool 		downClickedOnHUD;

	/// <summary>
	/// Raised by ChangeLevelEditorMode before any colliders are added or removed.
	/// </summary>
	public event HandleLevelEditorModeChanged LevelEditorModeChanged;
	public delegate void HandleLevelEditorModeChanged( bool editModeEntered );

	/// <summary>
	/// Pairs a tile with its full-height drop strip, in screen pixels with y pointing up.
	/// </summary>
	struct GroundEdge 
	{
		public GameObject groundGO;
		public Rect rect;
		
		public GroundEdge( GameObject _groundGO, Rect _rect )
		{
			groundGO = _groundGO;
			rect = _rect;
		}
	}

	public enum States
	{
		none,
		move,
		movePrefab,
		scale,
		rotate
	}
	
	public enum ScaleStates
	{
		scaleX,
		scaleY,
		scaleXY,
	}
	
	private void Awake()
	{
		singleton = this;
		
		// clickThreshold is static, so this replaces the shared value.
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			clickThreshold = clickThresholdiPad;
		
		cursorTexture = cursorPanTexture;
		Screen.showCursor = false;
		
		groundEdges = new List<GroundEdge>( 5 );
		
		GenerateDashTextures();
		
		if( Utilities.platform == Platform.iPad )
			scaleRectExtent = 8.0f;

		// Both aspect checks run, and the 16:10 check comes last.
		if( PlatformSpecifics.GetAspectRatio() == AspectRatios.sixteenByNine )
			guiClipRegion = guiClipRegion16x9;

		if( PlatformSpecifics.GetAspectRatio() == AspectRatios.sixteenByTen )
			guiClipRegion = guiClipRegion16x10;
	}

	/// <summary>
	/// Caches the level and the cameras, then prepares the tiles' meshes and colliders. Update
	/// stays idle until this has run.
	/// </summary>
	public void Initialize()
	{
		levelObj = GameController.levelObj;
		level = GameController.level;
		levelT = level.transform;

		levelCamera = Camera.main;
		hudCamera = GameObject.Find( "HUD/HUDCamera" ).GetComponent<Camera>();
		
		// Stretches tile front meshes and adds the colliders that the selection raycasts need.
		ProcessLevel();
	}

	/// <summary>
	/// Listeners are notified first. Entering edit mode adds a BoxCollider to each decoration and
	/// baby that lacks one so raycasts can pick them. Leaving edit mode deselects, removes those
	/// colliders and disables the component, so Update and OnGUI stop running.
	/// </summary>
	public void ChangeLevelEditorMode( bool enterEditMode )
	{
		if( LevelEditorModeChanged != null )
			LevelEditorModeChanged( enterEditMode );

		if( !enterEditMode )
			Deselect();

		if( enterEditMode )
		{
			for( int i = 0; i < level.decorations.Count; i++ )
			{
				var dec = level.decorations[i];
				
				if( dec.GetComponent<BoxCollider>() == null )
					dec.AddComponent<BoxCollider>();
			}
			
			for( int i = 0; i < level.babies.Count; i++ )
			{
				var baby = level.babies[i].gameObject;
				
				if( baby.GetComponent<BoxCollider>() == null )
					baby.AddComponent<BoxCollider>();
			}
		}
		else 
		{
			for( int i = 0; i < level.decorations.Count; i++ ) 
			{
				var dec = level.decorations[i];
				var decCol = dec.GetComponent<BoxCollider>();
				
				// Destroy takes effect at the end of the frame, not immediately.
				if( decCol != null ) 
					Destroy( decCol );
			}
			
			for( int i = 0; i < level.babies.Count; i++ )
			{
				var baby = level.babies[i].gameObject;
				var babyCol = baby.GetComponent<BoxCollider>();
				
				if( babyCol != null ) 
					Destroy( babyCol );
			}
		}
		
		enabled = enterEditMode;
	}

	/// <summary>
	/// Creates a mouse-following preview. The depth chosen by tag becomes the target x plane
	/// through the camera-x minus depth formula that MouseToWorld also uses. Ground and ceiling use
	/// 0.5, decorations and obstacles alternate between -0.5 and -1.0, specials use -5.5 and baby
	/// markers use 0.2.
	/// </summary>
	public void SpawnPrefab( GameObject prefab )
	{
		Deselect();
		
		float depth = 0.0f;

		if( prefab.tag == Tags.groundTag || prefab.tag == Tags.ceilingTag )
		{
			depth = 0.5f;
		}
		else if( prefab.tag == Tags.decorationTag )
		{
			randomDecoXEpsilon = !randomDecoXEpsilon;
			depth = -0.5f;
			
			if( randomDecoXEpsilon )
				depth -= 0.5f;
		}
		else if( prefab.tag == Tags.obstacleTag || prefab.tag.Contains( "obstacle" ) )
		{
			randomObstacleXEpsilon = !randomObstacleXEpsilon;
			depth = -0.5f;
			
			if( randomObstacleXEpsilon )
				depth -= 0.5f;
		}
		else if( prefab.tag == Tags.specialTag )
		{
			depth = -5.5f;
		}
		else if( prefab.tag == Tags.babyMarkerTag )
		{
			depth = 0.2f;
		}
		else 
		{
			// An unrecognised tag is logged, but the prefab still spawns at depth 0.
			Debug.LogError( "Unrecognized tag for prefab: " + prefab.tag );
		}

		Vector3 newPos = levelCamera.ScreenToWorldPoint( new Vector3( mousePos.x,
		                                                              mousePos.y,
		                                                   levelCamera.transform.position.x - depth ) );
		
		GameObject spawned = Instantiate( prefab, newPos, prefab.transform.rotation ) as GameObject;
		spawned.transform.parent = levelT;

		// Colliders are stripped so selection raycasts cannot hit the preview, and rigidbodies so
		// physics cannot move it.
		var colliders = spawned.GetComponentsInChildren<Collider>();
		
		for( int i = 0; i < colliders.Length; i++ )
			Destroy( colliders[i] );
		
		var rbs = spawned.GetComponentsInChildren<Rigidbody>();
		
		for( int i = 0; i < rbs.Length; i++ )
			Destroy( rbs[i] );

		draggedT = spawned.transform;
		draggedTag = prefab.tag;

		lastSpawnedPrefab = prefab;

		// For each non-EndFlag tile, projects its far z end onto the screen. A tile whose end
		// falls inside the viewport horizontally gets a full-height strip of width 2 ×
		// edgeRectangleExtent centred on that end.
		if( prefab.tag == Tags.groundTag || prefab.tag == Tags.ceilingTag )
		{
			var tiles = ( prefab.tag == Tags.groundTag ) ? level.groundTiles : level.ceilingTiles;
			
			foreach( GameObject tile in tiles )
			{
				if( tile.name.StartsWith( "EndFlag" ) )
 					continue;

				Bounds groundBounds = Utilities.GetBoundsContainingRenderers( tile.GetComponentsInChildren<Renderer>() );
				Vector2 edgeLoc = levelCamera.WorldToViewportPoint( new Vector3( 0.0f, levelCamera.transform.position.y, groundBounds.max.z ) );
				
				if( edgeLoc.x > 0.0f && edgeLoc.x < 1.0f )
				{
					Vector2 edgeScreen = levelCamera.ViewportToScreenPoint( edgeLoc );
					Rect rect = Rect.MinMaxRect( edgeScreen.x - edgeRectangleExtent, 0.0f, edgeScreen.x + edgeRectangleExtent, Screen.height );

					groundEdges.Add( new GroundEdge( tile, rect ) );
				}
			}
		}

		AudioManager.Singleton.Play( clickSound );

		// From here on, each Update with the button held calls MovePrefab, and the release calls
		// DropPrefab.
		state = States.movePrefab;
	}

	/// <summary>
	/// Mouse state machine. A press records its time and position and, when idle and not over the
	/// HUD, picks a handle. Holding the button dispatches to the active operation. Release either
	/// tests for a click or ends the operation. With no button activity, the cursor is updated.
	/// </summary>
	private void Update()
	{
		// Keep track of our mouse position
		mousePos = Input.mousePosition;
		
		// Returns until Initialize has assigned the camera.
		if( levelCamera == null )
			return;

		if( Input.GetMouseButtonDown( 0 ) )
		{
			mouseClickStartTime = Time.time;
			mouseClickStartPos = mousePos;

			// A press made during a prefab drag also lands in the else branch and is marked as a
			// HUD press.
			if( state == States.none && !IsMouseOverHUDCollider() )
			{
				downClickedOnHUD = false;
				
				// See if what we clicked on is selectable ( but DONT select it yet )
				Ray cameraRay = levelCamera.ScreenPointToRay( mousePos );
				RaycastHit hit;
				
				if( Physics.Raycast( cameraRay, out hit ) )
					clickedOnT = hit.transform;
				
				// Get the start of a specific operation
				
				if( selectedT != null )
				{
					Vector2 guiMouseSpace = new Vector2( mousePos.x, Screen.height - mousePos.y );
					
					// Rotate
					if( rotateAllowed && GetRotateAreaRect().Contains( guiMouseSpace ) )
					{
						state = States.rotate;
						RotateSelectedStart();
					}
					
					// Scale
					else if( scaleAllowed && AnyScaleAreaContainsMouse( guiMouseSpace ) )
					{
						state = States.scale;
						ScaleSelectedStart();
					}
					
					// Move
					else if( moveAllowed && GetMoveAreaRect().Contains( guiMouseSpace ) )
					{
						state = States.move;
						MoveSelectedStart();
					}
				}
			}
			else
			{
				downClickedOnHUD = true;
			}
		}
		// Currently dragging with mouse down...
		else if( Input.GetMouseButton( 0 ) )
		{
			if( state == States.move && moveAllowed )
				MoveSelected();
			else if( state == States.movePrefab )
				MovePrefab();
			else if( state == States.rotate && rotateAllowed )
				RotateSelected();
			else if( state == States.scale && scaleAllowed )
				ScaleSelected();
		}
		// Mouse up...
		else if( Input.GetMouseButtonUp( 0 ) )
		{
			if( state == States.none )
			{
				float heldTime = Time.time - mouseClickStartTime;
				Vector3 distance = mousePos - mouseClickStartPos;
				
				// Check where the up click occurred to see if it's the same object as the down click
				Ray cameraRay = levelCamera.ScreenPointToRay( mousePos );
				RaycastHit hit;
				
				if( Physics.Raycast( cameraRay, out hit ) )
				{
					// A click selects only if it is on the same transform, lasts under 0.3 s and
					// moves under 5 pixels. For example, pressing at (100,200) and releasing at
					// (103,203) after 0.2 s gives a distance of about 4.24, so the object is
					// selected.
					if( clickedOnT == hit.transform &&
					    heldTime < 0.3f &&
					    distance.magnitude < 5.0f )
						Select( clickedOnT );
				}
				else
				{
					// A release over empty space deselects, using the platform click threshold and
					// allowing exactly 5 pixels of movement.
					if( heldTime < clickThreshold && distance.magnitude <= 5.0f )
						Deselect();
				}
			}
			else if( state == States.movePrefab )
			{
				DropPrefab();
			}
			else if( state == States.move )
			{
				MoveSelectedEnd();
			}
			else if( state == States.rotate )
			{
				RotateSelectedEnd();
			}
			else if( state == States.scale )
			{
				ScaleSelectedEnd();
			}
			
			// State and the pressed transform are reset after every release, whatever branch ran.
			state = States.none;
			clickedOnT = null;
		}
		else 
		{
			// The cursor is only re-evaluated on frames with no button press, hold or release.
			DetermineCursor();
		}
		
		// Exit edit mode with either ENTER key
		if( Input.GetKeyDown( KeyCode.KeypadEnter ) || Input.GetKeyDown( KeyCode.Return ) )
			singleton.ChangeLevelEditorMode( false );
	}
	
	/// <summary>
	/// True when a ray from the HUD camera through the mouse hits any collider. The default layer
	/// mask is used.
	/// </summary>
	private bool IsMouseOverHUDCollider()
	{
		Ray cameraRay = hudCamera.ScreenPointToRay( mousePos );
		return Physics.Raycast( cameraRay );
	}

	/// <summary>
	/// When showCursor is true, the system cursor is shown and OnGUI skips the custom one. When it
	/// is false, OnGUI draws cursorTexture rotated by cursorAngle. The checks follow the same
	/// rotate, scale, move priority as Update.
	/// </summary>
	private void DetermineCursor()
	{
		if( IsMouseOverHUDCollider() )
		{
			Screen.showCursor = true;
			return;
		}

		Vector2 guiMouseSpace = new Vector2( mousePos.x, Screen.height - mousePos.y );

		if( selectedT != null )
		{
			Screen.showCursor = false;
			cursorAngle = 0.0f;
			
			if( rotateAllowed && GetRotateAreaRect().Contains( guiMouseSpace ) )
			{
				cursorTexture = cursorRotateTexture;
				return;
			}
			
			if( scaleAllowed && AnyScaleAreaContainsMouse( guiMouseSpace ) )
			{
				cursorTexture = cursorScaleTexture;
				
				// scaleMultipliers.y is +1 above the centre. Opposite signs sum to zero and give
				// 45°, for example (1,-1) at the lower right. Equal signs give 135°, for example
				// (1,1) at the upper right.
				if( scaleState == ScaleStates.scaleXY )
					cursorAngle = ( Mathf.Abs( scaleMultipliers.x + scaleMultipliers.y ) < 0.1f ) ? 45f : 135f;
				else if( scaleState == ScaleStates.scaleY )
					cursorAngle = 90f;
				
				return;
			}
			
			if( moveAllowed && GetMoveAreaRect().Contains( guiMouseSpace ) )
			{
				cursorTexture = cursorMoveTexture;
				return;
			}
			
			if( GetDeleteRect().Contains( guiMouseSpace ) )
			{
				Screen.showCursor = true;
				return;
			}

			Ray cameraRay = levelCamera.ScreenPointToRay( mousePos );
			RaycastHit hit;
			
			if( Physics.Raycast( cameraRay, out hit ) )
			{
				Screen.showCursor = true;
				return;
			}
			
			cursorTexture = cursorPanTexture;
		}
		else 
		{
			Ray cameraRay = levelCamera.ScreenPointToRay( mousePos );
			RaycastHit hit;
			
			if( Physics.Raycast( cameraRay, out hit ) )
			{
				// Over a no-select object, the cursor visibility is left as it was.
				if( hit.transform.tag != Tags.levelEditorNoSelect )
					Screen.showCursor = true;
			}
			else 
			{
				Screen.showCursor = false;
				cursorTexture = cursorPanTexture;
			}
		}
	}

	/// <summary>
	/// Deselect runs first, so the permission flags are already cleared if the selection is
	/// rejected below. Ground and ceiling tiles may only be scaled in x. Decorations and obstacles
	/// may be moved, rotated and scaled in both axes. Specials, baby markers and tags that only
	/// contain "obstacle" may only be moved.
	/// </summary>
	private void Select( Transform selected )
	{
		Deselect();
		
		if( selected.tag == Tags.levelEditorNoSelect )
			return;
		
		selectedT = Utilities.FindParentThatIsChildOfOtherTransform( selected.transform, level.transform );
		
		if( selectedT == null )
			return;
		
		selectedTag = selectedT.tag;
		
		moveAllowed = ( selectedTag != Tags.groundTag && selectedTag != Tags.ceilingTag );
		rotateAllowed = ( selectedTag == Tags.decorationTag || selectedTag == Tags.obstacleTag );
		scaleAllowed = ( selectedTag == Tags.groundTag || selectedTag == Tags.ceilingTag || selectedTag == Tags.obstacleTag || selectedTag == Tags.decorationTag );
		scaleYAllowed = ( selectedTag == Tags.obstacleTag || selectedTag == Tags.decorationTag );

		// Only MeshRenderers feed the handle bounds, while OnGUI's dashed box uses all Renderers.
		selectedRenderers = selectedT.GetComponentsInChildren<MeshRenderer>();
		selectedBounds = Utilities.GetBoundsContainingRenderers( selectedRenderers );

		AudioManager.Singleton.Play( clickSound );
	}

	/// <summary>
	/// selectedTag and selectedBounds are left stale here. The rect getters guard on selectedT, so
	/// they never read them after a deselect.
	/// </summary>
	public void Deselect()
	{
		selectedT = null;
		selectedRenderers = null;
		
		moveAllowed = false;
		rotateAllowed = false;
		scaleAllowed = false;
		scaleYAllowed = false;
	}
	
	/// <summary>
	/// Tile deletion closes the gap: later tiles move back by ScaledLength minus epsilon and down
	/// by the tile's height rise. For example, startEndHeights (1,3) with ScaledLength 10 shifts
	/// them by z -9.99 and y -2. The object is then removed from the level data, destroyed and the
	/// level saved.
	/// </summary>
	private void Delete()
	{
		if( selectedTag == Tags.groundTag || selectedTag == Tags.ceilingTag  )
		{
			var tile = selectedT.GetComponent<GroundTile>();
			float startingZPos = selectedT.localPosition.z + zPositionEpsilon;
			float yOffset = -1.0f * ( tile.startEndHeights.y - tile.startEndHeights.x );
			float zOffset = -1.0f * ( tile.ScaledLength - zPositionEpsilon );
			var tiles = ( selectedTag == Tags.groundTag ) ? level.groundTiles : level.ceilingTiles;

			ShiftTiles( tiles, startingZPos, yOffset, zOffset );
					
			if( selectedTag == Tags.groundTag )
			{
				level.RemoveGroundTile( selectedT.gameObject, levelObj );
			}
			else if( selectedTag == Tags.ceilingTag )
			{
				level.RemoveCeilingTile( selectedT.gameObject, levelObj );
			}
		}
		else if( selectedTag == Tags.decorationTag )
		{
			level.RemoveDecoration( selectedT.gameObject, levelObj );
		}
		else if( selectedTag == Tags.obstacleTag || selectedTag.Contains( "obstacle" ) )
		{
			level.RemoveObstacle( selectedT.gameObject, levelObj );
		}
		else if( selectedTag == Tags.specialTag )
		{
			level.RemoveSpecial( selectedT.gameObject, levelObj );
		}
		else if( selectedTag == Tags.babyMarkerTag )
		{
			level.RemoveBaby( selectedT, levelObj );
		}
		else 
		{
			Debug.LogError( "SelectedTag is not recognized: " + selectedTag );
		}

		Destroy( selectedT.gameObject );
		
		Deselect();
		
		AudioManager.Singleton.Play( cancelDropSound );
		
		SaveLevel();
	}
	
	/// <summary>
	/// Returns a square whose half-size is capped at a quarter of the selection's smaller screen
	/// side. For example, a 40 × 100 px selection caps the half-size at 10, so the default 8 stays
	/// and gives a 16 px square. On iPad the square sits outside the top-left corner with a 3 px
	/// gap; elsewhere it is centred.
	/// </summary>
	private Rect GetRotateAreaRect()
	{
		if( selectedT == null )
			return new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
		
		Rect selectedBoundsRect = Utilities.BoundsYZToScreenRect( selectedBounds, levelCamera );
		
		if( Utilities.platform == Platform.iPad )
		{
			float extent = 12.0f;
			float screenMinExtent = Mathf.Min( selectedBoundsRect.width, selectedBoundsRect.height );
			
			if( extent > screenMinExtent * 0.25f )
				extent = screenMinExtent * 0.25f;
			
			return new Rect( selectedBoundsRect.xMin - ( extent * 2.0f + 3.0f ),
			                selectedBoundsRect.yMin - ( extent * 2.0f + 3.0f ),
			                extent * 2.0f,
			                extent * 2.0f );
		}
		
		float rectExtent = 8.0f;
		float screenMinRectExtent = Mathf.Min( selectedBoundsRect.width, selectedBoundsRect.height );
		
		if( rectExtent > screenMinRectExtent * 0.25f )
			rectExtent = screenMinRectExtent * 0.25f;
		
		Vector2 center = new Vector2( selectedBoundsRect.x + selectedBoundsRect.width * 0.5f,
		                             selectedBoundsRect.y + selectedBoundsRect.height * 0.5f );
		
		return Rect.MinMaxRect( center.x - rectExtent,
		                       center.y - rectExtent,
		                       center.x + rectExtent,
		                       center.y + rectExtent );
	}

	/// <summary>
	/// A vertical strip 2 × ext + 1 px wide, centred on the left edge (dir -1) or the right edge.
	/// It spans the selection's height plus ext above and below, in the same space as
	/// guiMouseSpace.
	/// </summary>
	private Rect GetScaleXAreaRect( int dir )
	{
		if( selectedT == null )
			return new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
		
		Rect selectedBoundsRect = Utilities.BoundsYZToScreenRect( selectedBounds, levelCamera );
		float selectedYPos = ( selectedTag == Tags.ceilingTag ) ? selectedBoundsRect.yMax - selectedBoundsRect.height : selectedBoundsRect.yMin;
		float selectedXPos = ( dir == -1 ) ? selectedBoundsRect.xMin - scaleRectExtent : selectedBoundsRect.xMax - scaleRectExtent;
					
		return new Rect( selectedXPos,
		                selectedYPos - scaleRectExtent,
		                scaleRectExtent * 2.0f + 1.0f,
		                selectedBoundsRect.height + scaleRectExtent * 2.0f ); 
	}
	
	/// <summary>
	/// A horizontal strip centred on the top edge (dir -1, the smaller y) or the bottom edge,
	/// extending ext past each side.
	/// </summary>
	private Rect GetScaleYAreaRect( int dir )
	{
		if( selectedT == null )
			return new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
		
		Rect selectedBoundsRect = Utilities.BoundsYZToScreenRect( selectedBounds, levelCamera );
		float selectedYPos = ( dir == -1 ) ? selectedBoundsRect.yMin - scaleRectExtent : selectedBoundsRect.yMax - scaleRectExtent;
		
		return new Rect( selectedBoundsRect.xMin - scaleRectExtent,
		                selectedYPos,
		                selectedBoundsRect.width + scaleRectExtent * 2.0f,
		                scaleRectExtent * 2.0f + 1.0f );
	}
	
	/// <summary>
	/// Besides answering the hit test, this stores scaleMultipliers and scaleState for the cursor
	/// and the scale drag. Tiles only use the right strip. On objects that may scale in y, a point
	/// inside both an x strip and a y strip is a corner and gives scaleXY.
	/// </summary>
	private bool AnyScaleAreaContainsMouse( Vector2 pos )
	{
		Rect selectedBoundsRect = Utilities.BoundsYZToScreenRect( selectedBounds, levelCamera );
		
		// Center of Object in Screen Space
		Vector2 center = new Vector2( selectedBoundsRect.x + selectedBoundsRect.width * 0.5f,
		                             selectedBoundsRect.y + selectedBoundsRect.height * 0.5f );

		// Keep the axes correct for World right ( x ) up ( y ) vs. Screen right ( x ) up ( -y )
		scaleMultipliers = new Vector2( Mathf.Sign( ( pos.x - center.x ) ), Mathf.Sign( ( center.y - pos.y ) ) );
		 
		if( selectedTag == Tags.groundTag || selectedTag == Tags.ceilingTag )
		{
			scaleState = ScaleStates.scaleX;
			return GetScaleXAreaRect( 1 ).Contains( pos );
		}
		
		bool insideXScaleArea = ( GetScaleXAreaRect( -1 ).Contains( pos ) || GetScaleXAreaRect( 1 ).Contains( pos ) );
		
		if( !scaleYAllowed )
		{
			scaleState = ScaleStates.scaleX;
			return insideXScaleArea;
		}
		
		bool insideYScaleArea = ( GetScaleYAreaRect( -1 ).Contains( pos ) || GetScaleYAreaRect( 1 ).Contains( pos ) );
		
		if( !insideXScaleArea && !insideYScaleArea )
			return false;
		
		if( insideXScaleArea && insideYScaleArea )
		{
			scaleState = ScaleStates.scaleXY;
			return true;
		}
		
		scaleState = ( insideXScaleArea ) ? ScaleStates.scaleX : ScaleStates.scaleY;
		return true;
	}
	
	private Rect GetMoveAreaRect()
	{
		if( selectedT == null )
			return new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
		
		return Utilities.BoundsYZToScreenRect( selectedBounds, levelCamera );
	}
	
	/// <summary>
	/// Placed 3 px to the right of the selection. For most objects it sits above the top edge. For
	/// ceilings it starts one texture height plus 3 px below the bottom edge.
	/// </summary>
	private Rect GetDeleteRect()
	{
		if( selectedT == null )
			return new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
		
		Rect selectedBoundsRect = Utilities.BoundsYZToScreenRect( selectedBounds, levelCamera );
		
		if( selectedTag == Tags.ceilingTag )
		{
			return new Rect( selectedBoundsRect.xMax + 3.0f,
			                selectedBoundsRect.yMax + ( deleteTexture.height ) + 3.0f,
			                deleteTexture.width,
			                deleteTexture.height );
		}
		
		return new Rect( selectedBoundsRect.xMax + 3.0f,
		                selectedBoundsRect.yMin - ( deleteTexture.height ) - 3.0f,
		                deleteTexture.width,
		                deleteTexture.height );
	}

	/// <summary>
	/// Ground and ceiling drops use the first strip whose x range holds the mouse. The new tile is
	/// placed at that tile's end with an epsilon overlap and joined in height. Its front meshes are
	/// stretched and given colliders, and the later tiles are shifted forward. Dropping outside
	/// every strip plays the cancel sound and adds nothing, but the level is still saved.
	/// </summary>
	private void DropPrefab()
	{
		// Dropping over the HUD cancels the spawn. In this path nothing is saved.
		if( IsMouseOverHUDCollider() )
		{
			// Remove the prefab
			Destroy( draggedT.gameObject );
			
			draggedT = null;
			draggedTag = string.Empty;
			
			groundEdges.Clear();
			
			return;
		}
		
		if( draggedTag == Tags.groundTag || draggedTag == Tags.ceilingTag )
		{
			bool groundDropped = false;
			
			for( int i = 0; i < groundEdges.Count; i++ )
			{
				var rect = groundEdges[i].rect;
				
				// mousePos is in screen space with y up. Because the strips span the full screen
				// height, only x matters here.
				if( rect.Contains( mousePos ) )
				{
					var ground = groundEdges[i].groundGO;
					var groundTile = ground.GetComponent<GroundTile>();
					
					Vector3 groundEnd = ground.transform.position + ( Vector3.forward * ( groundTile.ScaledLength - zPositionEpsilon ) );
					
					var spawned = Instantiate( lastSpawnedPrefab, groundEnd, draggedT.rotation ) as GameObject;
					var spawnedTile = spawned.GetComponent<GroundTile>();
					
					spawned.transform.parent = draggedT.parent;

					if( draggedTag == Tags.groundTag )
						spawned.transform.localPosition += Vector3.up * ( groundTile.startEndHeights.y - spawnedTile.startEndHeights.x );
					else if( draggedTag == Tags.ceilingTag )
						spawned.transform.localPosition -= Vector3.up * ( groundTile.startEndHeights.x - spawnedTile.startEndHeights.y );
					
					var frontChildren = Utilities.GetChildrenWithTagContains( spawned.transform, Tags.frontTag );
					
					foreach( var child in frontChildren ) 
					{
						MoveBottomVertsDown( child );
					}

					var regularFrontChildren = Utilities.GetChildrenWithTag( spawned.transform, Tags.frontTag );

					foreach( var child in regularFrontChildren )
						child.AddComponent<MeshCollider>();

					spawnedTile.UV();

					// Move all proceeding tiles down
					float startingZPos = ground.transform.localPosition.z + zPositionEpsilon;
					float yOffset = spawnedTile.startEndHeights.y  - spawnedTile.startEndHeights.x;
					float zOffset = spawnedTile.ScaledLength - zPositionEpsilon;
					var tiles = ( draggedTag == Tags.groundTag ) ? level.groundTiles : level.ceilingTiles;
						
					// ShiftTiles runs before the new tile is registered, so the new tile is not in
					// the list and is not shifted.
					ShiftTiles( tiles, startingZPos, yOffset, zOffset );
					
					if( draggedTag == Tags.groundTag )
						level.AddGroundTile( spawned, levelObj );
					else if( draggedTag == Tags.ceilingTag )
						level.AddCeilingTile( spawned, levelObj );
					
					groundDropped = true;
					break;
				}
			}
			
			AudioManager.Singleton.Play( ( groundDropped ) ? dropSound : cancelDropSound );
		}
		else if( draggedTag == Tags.decorationTag )
		{
			var spawned = Instantiate( lastSpawnedPrefab, draggedT.position, draggedT.rotation ) as GameObject;
			spawned.transform.parent = draggedT.parent;
			
			spawned.AddComponent<BoxCollider>();
			
			level.AddDecoration( spawned, levelObj );
		}
		else if( draggedTag == Tags.obstacleTag || draggedTag.Contains( "obstacle" ) )
		{
			var spawned = Instantiate( lastSpawnedPrefab, draggedT.position, draggedT.rotation ) as GameObject;
			spawned.transform.parent = draggedT.parent;
			level.AddObstacle( spawned, levelObj );
		}
		else if( draggedTag == Tags.specialTag )
		{
			var spawned = Instantiate( lastSpawnedPrefab, draggedT.position, draggedT.rotation ) as GameObject;
			spawned.transform.parent = draggedT.parent;
			level.AddSpecial( spawned, levelObj );
		}
		else if( draggedTag == Tags.babyMarkerTag )
		{
			var spawned = Instantiate( lastSpawnedPrefab, draggedT.position, draggedT.rotation ) as GameObject;
			spawned.transform.parent = draggedT.parent;
			
			spawned.AddComponent<BoxCollider>();
			
			level.AddBaby( spawned.transform, levelObj );
		}
		else 
		{
			// Returns before the cleanup below, leaving the preview and draggedT as they are.
			Debug.LogError( "Dragged Tag is not recognized: " + draggedTag );
			return;
		}
		
		Destroy( draggedT.gameObject );
		
		draggedT = null;
		draggedTag = string.Empty;
		
		groundEdges.Clear();
		
		SaveLevel();
		
		// Freshly instantiated prefabs bring their rigidbodies, so every body in the scene is made
		// kinematic again.
		AllRigidbodiesToKinematic();
	}
	
	/// <summary>
	/// Moves only the tiles whose local z is strictly greater than startingZPos, then redoes their
	/// UVs. For example, with startingZPos 10.01, tiles at 10 and 5 stay put and a tile at 20 is
	/// shifted.
	/// </summary>
	private void ShiftTiles( List<GameObject> tiles, float startingZPos, float yOffset, float zOffset )
	{
		foreach( var tile in tiles )
		{
			var tileT = tile.transform;
			
			// Ignore the tile iteself and any proceeding tiles ( on Z axis )
			if( tileT.localPosition.z <= startingZPos )
				continue;
			
			tileT.localPosition += ( Vector3.forward * zOffset ) + ( Vector3.up * yOffset );
			
			// Redo the UV's
			tile.GetComponent<GroundTile>().UV();
		}
	}
	
	/// <summary>
	/// Every vertex that lies approximately at the mesh's lowest y is dropped to -400 in local
	/// space, so the front face reaches far downward. Reading mf.mesh gives this filter its own
	/// mesh instance, so the shared asset is not edited.
	/// </summary>
	private void MoveBottomVertsDown( GameObject piece )
	{
		var mf = piece.GetComponent<MeshFilter>();
		var mesh = mf.mesh;
		var verts = mesh.vertices;
		
		float minY = float.MaxValue;
		
		for( int i = 0; i < mesh.vertexCount; i++ )
		{
			if( verts[i].y < minY )
				minY = verts[i].y;
		}
		
		for( int i = 0; i < mesh.vertexCount; i++ )
		{
			float vertY = verts[i].y;

			if( !Mathf.Approximately( vertY, minY ) )
				continue;
			
			verts[i].y = -400.0f;
		}
		
		mesh.vertices = verts;
		mesh.RecalculateBounds();
		
		mf.mesh = mesh;
	}
	
	/// <summary>
	/// Reuses one dictionary and includes inactive children. The parent's own body is skipped.
	/// </summary>
	private void StoreRigidbodyTransformData( Transform parent )
	{
		if( childRbTransformData == null )
		{
			childRbTransformData = new Dictionary<Rigidbody, TransformData>( 5 );
		}
		else
		{
			childRbTransformData.Clear();
		}
		
		var childRbs = parent.GetComponentsInChildren<Rigidbody>( true );

		foreach( var rb in childRbs )
		{
			// GetComponentsInChildren also returns the parent's own body, which must follow the drag
			if( rb.transform == parent )
				continue;
			
			// Keep local *copies* around of the rb's original data
			var t = rb.transform;
			childRbTransformData.Add( rb, new TransformData( t.localPosition, t.localRotation, t.localScale ) );
		}
	}

	private void ApplyRigidbodyTransformData()
	{
		foreach( var kvp in childRbTransformData )
		{
			var rb = kvp.Key;
			var rbT = rb.transform;
			
			// Keep an original copy around of the transform data
			var data = kvp.Value;

			rbT.localPosition = data.localPosition;
			rbT.localScale = data.localScale;
			rbT.localRotation = data.localRotation;
		}
	}

	/// <summary>
	/// The starting local position is the reference MoveSelected subtracts from the grab point.
	/// </summary>
	private void MoveSelectedStart()
	{
		startingPosition = selectedT.localPosition;
		
		StoreRigidbodyTransformData( selectedT );
	}
	
	/// <summary>
	/// Keeps the grab offset constant on the object's current x plane. For example, a start mouse
	/// world point of (0,5,10) and a starting position of (0,4,8) give an offset of (0,1,2). A
	/// current mouse point of (0,6,13) then places the object at (0,5,11).
	/// </summary>
	private void MoveSelected()
	{
		Vector3 startMouseWorldSpace = MouseToWorld( selectedT.position.x, mouseClickStartPos );
		Vector3 offset = startMouseWorldSpace - startingPosition;
		Vector3 currentWorldSpace = MouseToWorld( selectedT.position.x );
		selectedT.position = currentWorldSpace - offset;
		
		selectedBounds = Utilities.GetBoundsContainingRenderers( selectedRenderers );
		
		ApplyRigidbodyTransformData();
	}
	
	private void MoveSelectedEnd()
	{
		RefreshLevel();
		
		SaveLevel();
	}

	private void RotateSelectedStart()
	{
		startingRotation = selectedT.localRotation;
		
		StoreRigidbodyTransformData( selectedT );
	}
	
	/// <summary>
	/// Rotates about local x relative to the pose at the press. For example, dragging 30 px right
	/// applies 30° after startingRotation.
	/// </summary>
	private void RotateSelected()
	{
		selectedT.localRotation = startingRotation * Quaternion.Euler( rotationPerPixel * ( mousePos.x - mouseClickStartPos.x ),
		                                                              0.0f,
		                                                              0.0f );
		
		selectedBounds = Utilities.GetBoundsContainingRenderers( selectedRenderers );
		
		ApplyRigidbodyTransformData();
	}
	
	private void RotateSelectedEnd()
	{
		RefreshLevel();
		
		SaveLevel();
	}
	
	/// <summary>
	/// Scale per world unit is the starting scale divided by the press point's distance from the
	/// centre, with scaleMultipliers' sign applied. For example, a z scale of 2 pressed 4 units to
	/// the right gives +0.5, so moving to 6 units gives 3. Pressing on the left gives -0.5, so -6
	/// units also gives 3.
	/// </summary>
	private void ScaleSelectedStart()
	{
		startingScale = selectedT.localScale;
		startingCenter = selectedBounds.center;
		
		//Calculate mousepos's magnitude from the center in world space by converting to world space
		//But must preserve the input's magnitute on the x-axis
		Vector3 mouseWorld = MouseToWorld( startingCenter.x, mouseClickStartPos );
		
		//How many times has the x-axis increased to correspond with the y-axis
		Vector2 startUnits = new Vector2( Mathf.Abs( mouseWorld.z - startingCenter.z ), Mathf.Abs( mouseWorld.y - startingCenter.y ) );
		scalePerWorldUnit = new Vector2( startingScale.z / startUnits.x, startingScale.y / startUnits.y );
		scalePerWorldUnit.Scale( scaleMultipliers );
		
		StoreRigidbodyTransformData( selectedT );
	}
	
	private void ScaleSelected()
	{
		//Calculate the unit magnitude of the mouse from the center in both axes
		Vector3 mouseWorld = MouseToWorld( startingCenter.x, mousePos );
		Vector2 xyVector = new Vector2( mouseWorld.z - startingCenter.z, mouseWorld.y - startingCenter.y );
		Vector2 scaleMagnitude = Vector2.Scale( xyVector, scalePerWorldUnit );

		if( selectedT.GetComponent<GroundTile>() != null && scaleState == ScaleStates.scaleX )
		{
			GroundTile groundTile = selectedT.GetComponent<GroundTile>();
			float previousScaledLength = groundTile.ScaledLength;
			
			// Tile x scaling averages the raw value with the starting scale, halving the drag's
			// effect. For example, a start of 2 and a raw value of 3 give 2.5.
			scaleMagnitude.x = ( scaleMagnitude.x * 0.5f ) + ( startingScale.z * 0.5f );
			
			Vector3 oldScale = selectedT.localScale;
			oldScale.z = scaleMagnitude.x;
			selectedT.localScale = oldScale;

			// The ScaledLength read after the scale change is clamped to at least 2 and written
			// back.
			float scaledLength = ( groundTile.ScaledLength < minimumGroundTileScaledLength ) ? minimumGroundTileScaledLength : groundTile.ScaledLength;
			groundTile.ScaledLength = scaledLength;
			
			selectedBounds = Utilities.GetBoundsContainingRenderers( selectedRenderers );
			groundTile.UV();
			
			// Move all proceeding tiles down
			float startingZPos = selectedT.localPosition.z + zPositionEpsilon;
			// Every tile after this one moves by the length change since the previous frame, not
			// since the drag began.
			float zOffset = scaledLength - previousScaledLength;
			var tiles = ( selectedTag == Tags.groundTag ) ? level.groundTiles : level.ceilingTiles;
				
			ShiftTiles( tiles, startingZPos, 0, zOffset );
		}
		else 
		{
			//Do the logic for toggling which areas to scale!
			Vector3 scale = selectedT.localScale;
			
			if( scaleState == ScaleStates.scaleX || scaleState == ScaleStates.scaleXY ) 
				scale.z = scaleMagnitude.x;
			
			if( scaleState == ScaleStates.scaleY || scaleState == ScaleStates.scaleXY ) 
				scale.y = scaleMagnitude.y;
				
			selectedT.localScale = scale;
			
			selectedBounds = Utilities.GetBoundsContainingRenderers( selectedRenderers );
		}
		
		ApplyRigidbodyTransformData();
	}
	
	private void ScaleSelectedEnd()
	{
		RefreshLevel();
		
		SaveLevel();
	}
	
	/// <summary>
	/// Keeps the preview's x and follows the mouse in y and z.
	/// </summary>
	private void MovePrefab()
	{
		Vector3 oldPos = draggedT.position;
		Vector3 newAxes = MouseToWorld( draggedT.position.x );
		
		oldPos.y = newAxes.y;
		oldPos.z = newAxes.z;
		draggedT.position = oldPos;
	}
	
	/// <summary>
	/// This overload reads Input.mousePosition directly rather than the cached mousePos.
	/// </summary>
	private Vector3 MouseToWorld( float xPos )
	{
		return MouseToWorld( xPos, Input.mousePosition );
	}
	
	// Convert Mouse space to World space ( depends on Camera position )
	private Vector3 MouseToWorld( float xPos, Vector3 mousePos )
	{
		// Which x plane do we want to keep position on?
		mousePos.z = levelCamera.transform.position.x - xPos;
		return levelCamera.ScreenToWorldPoint( mousePos );
	}
	
	/// <summary>
	/// Builds the resource name from the level type's enum name, with its first letter upper-cased,
	/// plus "Source". For example, a hypothetical value abc gives "AbcSource".
	/// </summary>
	public void ClearLevel()
	{
		Deselect();
		
		var sourceStr = levelObj.LevelType.ToString().ToCharArray();
		sourceStr[0] = char.ToUpper( sourceStr[0] );
		
		string source = new string( sourceStr ) + "Source";
		LoadLevel( source );
	}
	
	/// <summary>
	/// Rewrites the level object's data for the selected object's category only. It is called at
	/// drag end while the selection is still set. An unmatched tag does nothing.
	/// </summary>
	private void RefreshLevel()
	{
		if( selectedTag == Tags.groundTag )
		{
			level.RefreshLevelObjectGroundTiles( levelObj );
		}
		else if( selectedTag == Tags.ceilingTag )
		{
			level.RefreshLevelObjectCeilingTiles( levelObj );
		}
		else if( selectedTag == Tags.decorationTag )
		{
			level.RefreshLevelObjectDecorations( levelObj );
		}
		else if( selectedTag == Tags.obstacleTag || selectedTag.Contains( "obstacle" ) )
		{
			level.RefreshLevelObjectObstacles( levelObj );
		}
		else if( selectedTag == Tags.babyMarkerTag )
		{
			level.SortBabies();
			level.RefreshLevelObjectBabies( levelObj );
		}
		else if( selectedTag == Tags.specialTag )
		{
			level.RefreshLevelObjectSpecials( levelObj );
		}
	}
	
	// Save level data and read it to control manager
	public void SaveLevel()
	{
		string levelStr = LevelSerializer.LevelToString( levelObj );
		PrimaryController.Singleton.EditData = levelStr;
	}

	public void LoadLevel( string levelName )
	{
		// Destroy is deferred, so the old level object still exists until the frame ends.
		Destroy( level.gameObject );

		LevelObject.LevelTypes prevLevelType = levelObj.LevelType;

		LevelObject newlyLoadedLevel = LevelLoader.LoadLevelFromResources( levelName );

		// Next: Overwrite all current levelObject data to the new levelObject data
		levelObj.LevelType 				= newlyLoadedLevel.LevelType;
		levelObj.GroundTiles 			= newlyLoadedLevel.GroundTiles;
		levelObj.CeilingTiles 			= newlyLoadedLevel.CeilingTiles;
		levelObj.Decorations 			= newlyLoadedLevel.Decorations;
		levelObj.Obstacles 				= newlyLoadedLevel.Obstacles;
		levelObj.Specials				= newlyLoadedLevel.Specials;
		levelObj.Babies 				= newlyLoadedLevel.Babies;
		
		newlyLoadedLevel = null;
		
		SaveLevel();
		
		level = GameController.CreateLevelFromLevelObject();
		levelT = level.transform;
		
		// The theme and tabs are only rebuilt when the level type differs from the one before
		// loading.
		if( prevLevelType != levelObj.LevelType )
		{
			// Reset the level graphics if the type changes..
			
			LevelThemeManager.singleton.DestroyExistingThemeElements();
			LevelThemeManager.singleton.ApplyLevelTheme();
			TabManager.singleton.Initialize();
		}
		
		ProcessLevel();
		
		AllRigidbodiesToKinematic();
	}

	/// <summary>
	/// Prepares a freshly built level. Tile meshes whose tag contains the front tag are stretched
	/// and re-UVed. Only exact front-tag children get MeshColliders, and EndFlag, startWithCollider
	/// and cave_ceiling_start tiles are skipped. Decorations and babies get BoxColliders.
	/// </summary>
	private void ProcessLevel()
	{
		foreach( var ground in level.groundTiles )
		{
			var groundTile = ground.GetComponent<GroundTile>();
			
			var frontChildren = Utilities.GetChildrenWithTagContains( ground.transform, Tags.frontTag );
			
			foreach( var child in frontChildren ) 
			{
				MoveBottomVertsDown( child );
			}
			
			groundTile.UV();
			
			if( ground.name.StartsWith( "EndFlag" ) || ground.name.StartsWith( "startWithCollider" ) )
				continue;
			
			var regularFrontChildren = Utilities.GetChildrenWithTag( ground.transform, Tags.frontTag );
			
			foreach( var child in regularFrontChildren ) 
				child.AddComponent<MeshCollider>();
		}
		
		foreach( var ceiling in level.ceilingTiles )
		{
			var ceilingTile = ceiling.GetComponent<GroundTile>();
			
			var frontChildren = Utilities.GetChildrenWithTagContains( ceiling.transform, Tags.frontTag );
			
			foreach( var child in frontChildren ) 
			{
				MoveBottomVertsDown( child );
			}
			
			ceilingTile.UV();
			
			if( ceiling.name.StartsWith( "cave_ceiling_start" ) )
				continue;

			var regularFrontChildren = Utilities.GetChildrenWithTag( ceiling.transform, Tags.frontTag );
			
			foreach( var child in regularFrontChildren ) 
				child.AddComponent<MeshCollider>();
		}

		for( int i = 0; i < level.decorations.Count; i++ )
		{
			var dec = level.decorations[i];
			dec.AddComponent<BoxCollider>();
		}

		for( int i = 0; i < level.babies.Count; i++ )
		{
			var baby = level.babies[i].gameObject;
			baby.AddComponent<BoxCollider>();
		}
	}
	
	/// <summary>
	/// Handle rects are computed in full-screen GUI coordinates, but the group shifts the origin
	/// down by topAreaHeight, so each rect subtracts it. For example, at a screen height of 768
	/// with y 0.84375, topAreaHeight is 120.
	/// </summary>
	private void OnGUI()
	{
		GUI.skin = levelEditorSkin;

		float topAreaHeight = Screen.height * ( 1.0f - guiClipRegion.y );
		
		GUI.BeginGroup( new Rect( 0.0f, topAreaHeight, Screen.width * guiClipRegion.x, Screen.height * guiClipRegion.y ) );

		// Hovering dragged item shows bounding box
		if( draggedT != null )
		{
			Rect draggedBounds = BoundsToScreenRect( Utilities.GetBoundsContainingRenderers( draggedT.GetComponentsInChildren<Renderer>() ), levelCamera );
			DrawDashedBox( draggedBounds, topAreaHeight );
			
			// Hovering dragging grounds shows dashes at intersection points
			if( draggedTag == Tags.groundTag || draggedTag == Tags.ceilingTag )
			{
				bool groundDropping = false;
				
				for( int i = 0; i < groundEdges.Count; i++ )
				{
					var rect = groundEdges[i].rect;

					// A 2 px dashed line centred on each strip. The first strip under the mouse
					// gets a 6 px active line, matching the first-match rule in DropPrefab.
					Rect groundEdgeRect = new Rect( rect.x + ( 0.5f * rect.width ) - 1.0f, 0.0f, 2.0f, Screen.height );
					groundEdgeRect.y -= topAreaHeight;
					
					// ground dropping will nudge the dash out a bit and make it bold
					if( rect.Contains( mousePos ) && !groundDropping )
					{
						groundDropping = true;
						
						groundEdgeRect = new Rect( rect.x + ( 0.5f * rect.width ) - 3.0f, 0.0f, 6.0f, Screen.height );
						GUI.DrawTexture( groundEdgeRect, activeDashedLineTexture );
					}
					else 
					{
						GUI.DrawTexture( groundEdgeRect, dashedLineTexture );
					}
				}
			}
		}

		// Normal dragging/rotating/scaling
		if( selectedT != null )
		{
			Rect selectedBoundsRect = BoundsToScreenRect( Utilities.GetBoundsContainingRenderers( selectedT.GetComponentsInChildren<Renderer>() ), levelCamera );
			
			if( moveAllowed )
			{
				Rect moveAreaRect = GetMoveAreaRect();
				moveAreaRect.y -= topAreaHeight;
				GUI.Box( moveAreaRect, string.Empty );
			}
			
			if( rotateAllowed )
			{
				Rect rotateAreaRect = GetRotateAreaRect();
				rotateAreaRect.y -= topAreaHeight;
				GUI.DrawTexture( rotateAreaRect, rotateTexture );
			}
			
			Rect deleteRect = GetDeleteRect();
			deleteRect.y -= topAreaHeight;
			// A click on the delete button deletes immediately, from inside OnGUI.
			if( GUI.Button( deleteRect, deleteTexture ) )
				Delete();
			
			DrawDashedBox( selectedBoundsRect, topAreaHeight );
		}
		
		// Cursor overrides ALL, if it exists
		if( !Screen.showCursor )
		{
			Rect cursorRect = new Rect( mousePos.x - cursorTexture.width * 0.5f, Screen.height - ( mousePos.y + cursorTexture.height * 0.5f ) - topAreaHeight, cursorTexture.width, cursorTexture.height );
			Matrix4x4 matrixBackup = GUI.matrix;
			
			// Yeah it's weird, but it works and doesn't require matrix math.
			GUIUtility.RotateAroundPivot( cursorAngle, new Vector2( cursorRect.x + cursorRect.width * 0.5f, cursorRect.y + cursorRect.height * 0.5f ) );
			GUI.DrawTexture( cursorRect, cursorTexture, ScaleMode.ScaleToFit, true );
			GUI.matrix = matrixBackup;
		}
		
		GUI.EndGroup();
	}

	/// <summary>
	/// Draws four corner textures, then 1 px dashes between them. For example, a 100 px tall rect
	/// with corner 8, dash 4 and space 4 gives 84 px of run, 10 dashes and 0 leftover, with the
	/// first dash at yMin + 12.
	/// </summary>
	private void DrawDashedBox( Rect rect, float yOffset )
	{
		int cSize = dashCornerSize;
		GUI.DrawTexture( new Rect( rect.xMin, rect.yMin - yOffset, cSize, cSize ), dashTopLeft );
		GUI.DrawTexture( new Rect( rect.xMax - cSize, rect.yMin - yOffset, cSize, cSize ), dashTopRight );
		GUI.DrawTexture( new Rect( rect.xMin, rect.yMax - cSize - yOffset, cSize, cSize ), dashBottomLeft );
		GUI.DrawTexture( new Rect( rect.xMax - cSize, rect.yMax - cSize - yOffset, cSize, cSize ), dashBottomRight );
		
		cSize = dashLineHeight;

		int space = dashLineSpaceHeight;
		int dashBoxHeight = (int)( rect.yMax - rect.yMin ) - ( dashCornerSize * 2 );
		int dashBoxLength = (int)( rect.xMax - rect.xMin ) - ( dashCornerSize * 2 );
		
		int numDashesVertical = Mathf.FloorToInt( (float) dashBoxHeight / ( cSize + space ) );
		int numDashesHorizontal = Mathf.FloorToInt( (float) dashBoxLength / ( cSize + space ) );
		
		int leftoverVertical = dashBoxHeight % cSize;
		int leftoverHorizontal = dashBoxLength % cSize;
		

		Rect dashRect = new Rect( rect.xMin, rect.yMin + dashCornerSize + space + leftoverVertical / 2f, 1.0f, cSize );
		dashRect.y -= yOffset;
		
		// A side whose position is off-screen is skipped, and each loop stops once its dashes pass
		// the screen edge.
		if( dashRect.x > -1 && dashRect.x < Screen.width + 1 )
		{
			// Left Vertical
			for( int i = 0; i < numDashesVertical; i++ )
			{
				if( dashRect.y > Screen.height ) break;

				GUI.DrawTexture( dashRect, dashPixel );
				dashRect.y += cSize + space;
			}
		}
		
		dashRect = new Rect( rect.xMax - 1, rect.yMin + dashCornerSize + space + leftoverVertical / 2f, 1.0f, cSize );
		dashRect.y -= yOffset;
		
		if( dashRect.x > -1 && dashRect.x < Screen.width + 1 )
		{

			// Right Vertical
			for( int i = 0; i < numDashesVertical; i++ )
			{
				if( dashRect.y > Screen.height ) break;

				GUI.DrawTexture( dashRect, dashPixel );
				dashRect.y += cSize + space;
			}
		}
		
		dashRect = new Rect( rect.xMin + dashCornerSize + space + leftoverHorizontal / 2f, rect.yMin, cSize, 1.0f );
		dashRect.y -= yOffset;
		
		if( dashRect.y > -1 && dashRect.y < Screen.height + 1 )
		{
			// Top Horizontal
			for( int i = 0; i < numDashesHorizontal; i++ )
			{
				if( dashRect.x > Screen.width ) break;

				GUI.DrawTexture( dashRect, dashPixel );
				
				dashRect.x += cSize + space;
			}
		}
		
		dashRect = new Rect( rect.xMin + dashCornerSize + space + leftoverHorizontal / 2f, rect.yMax - 1, cSize, 1.0f );
		dashRect.y -= yOffset;
		
		if( dashRect.y > -1 && dashRect.y < Screen.height + 1 )
		{
			// Bottom Horizontal
			for( int i = 0; i < numDashesHorizontal; i++ )
			{
				if( dashRect.x > Screen.width ) break;

				GUI.DrawTexture( dashRect, dashPixel );
				
				dashRect.x += cSize + space;
			}
		}
	}
	
	/// <summary>
	/// Projects two opposite corners of the bounds and flips y into GUI space. The height is the
	/// top corner's screen y minus the bottom corner's.
	/// </summary>
	private Rect BoundsToScreenRect( Bounds b, Camera cam )
	{
		// Yanked up/down and z of the extents, ASSUMING camera is pointing FORWARD ( +x ) 
		Vector3 screenTopLeft = cam.WorldToScreenPoint( b.center + new Vector3( b.extents.x, b.extents.y, -b.extents.z ) );
		Vector3 screenBottomRight = cam.WorldToScreenPoint( b.center + new Vector3( b.extents.x, -b.extents.y, b.extents.z ) );
		
		return new Rect( screenTopLeft.x, Screen.height - screenTopLeft.y, screenBottomRight.x - screenTopLeft.x, screenTopLeft.y - screenBottomRight.y );
	}
	
	/// <summary>
	/// Each corner is an L shape. A pixel is white when its column equals _x or its row equals _y,
	/// and texture row 0 is the bottom. This runs in Awake, so dashCornerSize must already be set
	/// on the component.
	/// </summary>
	private void GenerateDashTextures()
	{
		dashTopLeft = new Texture2D( dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false );
		SetLinePixels( dashTopLeft, 0, dashCornerSize - 1, dashCornerSize, dashCornerSize );
		dashTopLeft.Apply();
		
		dashTopRight = new Texture2D( dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false );
		SetLinePixels( dashTopRight, dashCornerSize - 1, dashCornerSize - 1, dashCornerSize, dashCornerSize );
		dashTopRight.Apply();
		
		dashBottomLeft = new Texture2D( dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false );
		SetLinePixels( dashBottomLeft, 0, 0, dashCornerSize, dashCornerSize );
		dashBottomLeft.Apply();
		
		dashBottomRight = new Texture2D( dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false );
		SetLinePixels( dashBottomRight, dashCornerSize - 1, 0, dashCornerSize, dashCornerSize );
		dashBottomRight.Apply();
		
		dashPixel = new Texture2D( 1, 1, TextureFormat.RGB24, false );
		dashPixel.SetPixel( 0, 0, Color.white );
		dashPixel.Apply();
	}
	
	private void SetLinePixels( Texture2D tex, int _x, int _y, int width, int height )
	{
		for( int x = 0; x < width; x++ )
		{
			for( int y = 0; y < height; y++ )
			{
				if( x == _x || y == _y )
				{
					tex.SetPixel( x, y, Color.white );
				}
				else
				{
					tex.SetPixel( x, y, Color.clear );
				}
			}
		}
	}
	
	/// <summary>
	/// FindObjectsOfType returns only active objects, so an inactive rigidbody keeps its current
	/// setting.
	/// </summary>
	private void AllRigidbodiesToKinematic() 
	{
		var rbs = FindObjectsOfType( typeof( Rigidbody ) ) as Rigidbody[];
					
		foreach( var rb in rbs )
			rb.isKinematic = true;
	}
}
