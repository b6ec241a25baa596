/*
 * Builds the puzzle board for the demo level or the profile's current level: it scales itself to
 * the screen, spawns a grid of tile prefabs with interior grid lines and outer frame lines, and
 * sizes a screen-wide box collider used for raycasts. While a stroke is active, pointer hits are
 * interpolated into evenly spaced points and sent to every tile that has a DrawTile. On release,
 * each unlocked tile's drawing is scored against the current difficulty's thresholds. Passing
 * tiles lock with staggered notes, and if none fail, the grid lines fade and OnWin fires after the
 * last lock. Colour-scheme changes recolour the camera, back, lines and tiles through the same
 * handler used at start-up.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public delegate void GameEventHandler();
/// <summary>
/// Receives the number of tiles locked on one release whose drawTile.wasClear flag was set.
/// </summary>
public delegate void GameTileDrawnEventHandler(int tilesCount);

public class Game : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; OnMouseDown and Update reach the camera through it.
	/// </summary>
	public static Game instance;
	
	public Camera gameCamera;

	public GameObject back;

	[HideInInspector] public List<Tile> tiles;

	[HideInInspector] public bool isInitialized;

	[HideInInspector] public bool hintShown;
	
	[HideInInspector] public bool alreadyComplete;

	/// <summary>
	/// Longer side of the board in pixels; Start divides it by the larger level dimension to get
	/// Tile.size. Positions are divided by 100, so 100 pixels make one unit.
	/// </summary>
	public static int fieldSize = 660;
	/// <summary>
	/// Subtracted from the back and interior line lengths, and used to offset and lengthen the
	/// outer side lines.
	/// </summary>
	public static int frameWidth = 6;
	
	/// <summary>
	/// Public because HOTween animates it by name; 0 to 1 blends linesStartColor into
	/// linesEndColor.
	/// </summary>
	[HideInInspector] public float linesFactor;

	private float gameScale;
	
	private SpriteRenderer backRenderer;
	private BoxCollider boxCollider;

	/// <summary>
	/// True from a press that hits the collider until release, or until a touch begins over UI.
	/// </summary>
	private bool drawing = false;
	private Vector2 prevPos;

	/// <summary>
	/// Set on release and cleared by any failing tile; while true, OnMouseDown starts no new
	/// stroke.
	/// </summary>
	private bool complete = false;

	/// <summary>
	/// Interior grid lines, which fade with ShowLines/HideLines; sideLineRenderers are the outer
	/// frame, always set to Settings.frameColor.
	/// </summary>
	private List<SpriteRenderer> lineRenderers;
	private List<SpriteRenderer> sideLineRenderers;

	private Tweener linesTween;
	private Color linesStartColor;
	private Color linesEndColor;
	private Color linesCurrColor;
	/// <summary>
	/// Guards ShowLines and HideLines so repeated calls don't restart the fade.
	/// </summary>
	private bool linesShown = true;

	public event GameEventHandler OnWin;
	public event GameEventHandler OnInit;
	public event GameEventHandler OnReset;
	public event GameEventHandler OnClear;
	public event GameEventHandler OnMove;
	public event GameTileDrawnEventHandler OnTileDrawn;
	public event GameEventHandler OnWholeTileDrawn;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		//setup game scale
		float w = (float)Screen.width / 1536f;
		float h = (float)Screen.height / 2048f;
		// Ratio of width to height, each normalised to a 1536x2048 reference, rounded to
		// hundredths and doubled: 1536x2048 gives 2, 1080x1920 gives 0.75, then 1.5.
		gameScale = w / h;
		gameScale = Mathf.Round(gameScale * 100) / 100;
		gameScale *= 2;
		transform.localScale = new Vector3(gameScale, gameScale, 1);
		
		//get level info
		LevelInfo levelInfo = null;
		if(App.currentScene == SceneType.Demo)
		{
			levelInfo = Info.demoLevel;
		}
		else
		{
			levelInfo = ProfilesManager.currentProfile.currentLevelInfo;
		}
		
		// Completion is read from the current profile's current level id in both scenes.
		alreadyComplete = ProfilesManager.currentProfile.IsLevelComplete(ProfilesManager.currentProfile.currentLevelId);

		//calculate tile size
		int maxSize = Mathf.Max(levelInfo.width, levelInfo.height);
		// Integer division, e.g. 660 / 4 = 165 and 660 / 3 = 220. This must precede Instantiate,
		// because Tile.Awake sizes its texture from Tile.size.
		Tile.size = fieldSize / maxSize;

		//setup brush, hand brush sizes
		switch(maxSize)
		{
			case 2: Tile.brushSize = 50; Tile.brushDistance = 8; Tile.handBrushDistance = 10; break;
			case 3: Tile.brushSize = 32; Tile.brushDistance = 5; Tile.handBrushDistance = 6; break;
			case 4: Tile.brushSize = 24; Tile.brushDistance = 4; Tile.handBrushDistance = 5; break;
			case 5: Tile.brushSize = 20; Tile.brushDistance = 3; Tile.handBrushDistance = 4; break;
		}
		
		//init tiles
		int origin_x = -(levelInfo.width * Tile.size) / 2 + Tile.size / 2;
		int origin_y = -(levelInfo.height * Tile.size) / 2 + Tile.size / 2;
		tiles = new List<Tile>();
		for(int i = 0; i < levelInfo.tiles.Count; i++)
		{
			GameObject tileObject = Instantiate(Resources.Load<GameObject>("Game/Tile"));
			tileObject.name = "Tile" + i;
			tileObject.transform.SetParent(transform, false);
			// Tiles are laid out row-major, with row 0 at the bottom, because y grows with row.
			int col = i % levelInfo.width;
			int row = i / levelInfo.width;
			tileObject.transform.localPosition = new Vector3((origin_x + Tile.size * col) / 100f, (origin_y + Tile.size * row) / 100f, 0);
			Tile tile = tileObject.GetComponent<Tile>();
			tile.info = levelInfo.tiles[i];
			tiles.Add(tile);
		}

		//setup back
		float scale_x = (levelInfo.width * Tile.size - frameWidth) / 100f;
		float scale_y = (levelInfo.height * Tile.size - frameWidth) / 100f;
		back.transform.localScale = new Vector3(scale_x, scale_y, 1);
		backRenderer = back.GetComponent<SpriteRenderer>();

		//setup lines
		lineRenderers = new List<SpriteRenderer>();
		sideLineRenderers = new List<SpriteRenderer>();
		// This board's inner span over the full field's inner span: a 2-wide board at size 220
		// gives (440 - 6) / 654, about 0.66, and any board filling 660 gives 1.
		float scale = (float)(levelInfo.width * Tile.size - frameWidth) / (float)(fieldSize - frameWidth);
		// height - 1 horizontal lines sit on the boundaries between rows; the next loop places
		// width - 1 vertical lines rotated 90 degrees.
		for(int i = 1; i < levelInfo.height; i++)
		{
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameLine"));
			lineObject.name = "FrameLineH" + i;
			lineObject.transform.SetParent(transform, false);
			lineObject.transform.localPosition = new Vector3(0, (-levelInfo.height * Tile.size / 2 + i * Tile.size) / 100f, 0);
			lineObject.transform.localScale = new Vector3(scale, 1, 1);
			SpriteRenderer lineRenderer = lineObject.GetComponent<SpriteRenderer>();
			lineRenderers.Add(lineRenderer);
		}
		scale = (float)(levelInfo.height * Tile.size - frameWidth) / (float)(fieldSize - frameWidth);
		for(int i = 1; i < levelInfo.width; i++)
		{
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameLine"));
			lineObject.name = "FrameLineV" + i;
			lineObject.transform.SetParent(transform, false);
			lineObject.transform.localEulerAngles = new Vector3(0, 0, 90);
			lineObject.transform.localPosition = new Vector3((-levelInfo.width * Tile.size / 2 + i * Tile.size) / 100f, 0, 0);
			lineObject.transform.localScale = new Vector3(scale, 1, 1);
			SpriteRenderer lineRenderer = lineObject.GetComponent<SpriteRenderer>();
			lineRenderers.Add(lineRenderer);
		}
		
		//setup side lines
		scale = (float)(levelInfo.width * Tile.size + frameWidth * 3) / (float)(fieldSize + frameWidth * 3);
		for(int i = 0; i < 2; i++)
		{
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameSideLine"));
			lineObject.name = "FrameSideLineH" + i;
			lineObject.transform.SetParent(transform, false);
			if(i == 0) lineObject.transform.localPosition = new Vector3(0, (-levelInfo.height * Tile.size / 2 - frameWidth / 2) / 100f, 0);
			else lineObject.transform.localPosition = new Vector3(0, (levelInfo.height * Tile.size / 2 + frameWidth / 2) / 100f, 0);
			lineObject.transform.localScale = new Vector3(scale, 1, 1);
			SpriteRenderer lineRenderer = lineObject.GetComponent<SpriteRenderer>();
			sideLineRenderers.Add(lineRenderer);
		}
		scale = (float)(levelInfo.height * Tile.size + frameWidth * 3) / (float)(fieldSize + frameWidth * 3);
		for(int i = 0; i < 2; i++)
		{
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameSideLine"));
			lineObject.name = "FrameSideLineV" + i;
			lineObject.transform.SetParent(transform, false);
			lineObject.transform.localEulerAngles = new Vector3(0, 0, 90);
			if(i == 0) lineObject.transform.localPosition = new Vector3((-levelInfo.width * Tile.size / 2 - frameWidth / 2) / 100f, 0, 0);
			else lineObject.transform.localPosition = new Vector3((levelInfo.width * Tile.size / 2 + frameWidth / 2) / 100f, 0, 0);
			lineObject.transform.localScale = new Vector3(scale, 1, 1);
			SpriteRenderer lineRenderer = lineObject.GetComponent<SpriteRenderer>();
			sideLineRenderers.Add(lineRenderer);
		}

		//setup raycast collider
		boxCollider = GetComponent<BoxCollider>();
		float aspect = (float)Screen.width / (float)Screen.height;
		// Covers the whole screen: 20.48 units is 2048 pixels at 100 per unit, times the aspect
		// for width. Dividing by gameScale cancels this transform's scale, because the size is in
		// local space.
		boxCollider.size = new Vector3(20.48f * aspect / gameScale, 20.48f / gameScale, 0);
		
		// Applied once before subscribing; OnDestroy removes the handler from the static event.
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		// OnInit fires half a second later, with isInitialized set just before it.
		Invoke("DeferredFireOnInit", 0.5f);
	}

	void DeferredFireOnInit()
	{
		isInitialized = true;
		if(OnInit != null) OnInit();
	}
	
	void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}

	void OnGUI()
	{
		if(App.instance.isDebug)
		{
			// Debug shortcut: locks every drawable tile at once, then fires the win after the same
			// 0.4 s delay passed to HideLines.
			if(GUI.Button(new Rect(Screen.width / 2 - 30, 10, 60, 30), "Win"))
			{
				foreach(Tile tile in tiles)
				{
					if(tile.drawTile != null)
					{
						tile.Lock(0);
					}
				}
				HideLines(0.4f);
				Invoke("DeferredFireWin", 0.4f);
			}
		}
	}
	
	void OnColorSchemeChange()
	{
		gameCamera.backgroundColor = Settings.backColor;
		backRenderer.color = Settings.fieldColor;

		// Kills any running fade and jumps straight to the target colour: linesFactor 1 makes
		// LinesTweenUpdate apply linesEndColor, which is transparent if the lines are hidden.
		if(linesTween != null) HOTween.Kill(linesTween);
		linesEndColor = Settings.gridColor;
		if(!linesShown) linesEndColor.a = 0;
		linesFactor = 1;
		LinesTweenUpdate();
		foreach(SpriteRenderer lineRenderer in sideLineRenderers)
		{
			lineRenderer.color = Settings.frameColor;
		}

		LevelInfo levelInfo = App.currentScene == SceneType.Demo ? Info.demoLevel : ProfilesManager.currentProfile.currentLevelInfo;
		Color shapeColor = Settings.GetColor(levelInfo.color);
		Color backColor = Settings.GetBackColor(levelInfo.color);
		Tile.shapeColor = shapeColor;
		// Failed tiles blend from clearColor toward nearColor, the back colour at 25% alpha.
		// successColor is the back colour fully transparent, used by Tile.Lock.
		DrawTile.clearColor = backColor;
		DrawTile.nearColor = backColor;
		DrawTile.nearColor.a = 0.25f;
		DrawTile.successColor = backColor;
		DrawTile.successColor.a = 0;
		foreach(Tile tile in tiles)
		{
			tile.UpdateColors();
		}
	}
	
	public void Reset()
	{
		// Cancels a pending win so a reset during the post-win delay doesn't fire OnWin. Clearing
		// complete allows strokes again.
		CancelInvoke("DeferredFireWin");
		complete = false;
		ShowLines();
		foreach(Tile tile in tiles)
		{
			if(tile.drawTile != null)
			{
				tile.Reset();
			}
		}

		if(OnReset != null) OnReset();
	}

	public void Clear()
	{
		foreach(Tile tile in tiles)
		{
			// Locked tiles keep their drawing; only unlocked drawable tiles are cleared.
			if(!tile.locked && tile.drawTile != null)
			{
				tile.drawTile.Clear();
			}
		}
		
		if(OnClear != null) OnClear();
	}

	public void ShowHint()
	{
		// The flag makes repeated calls do nothing until HideHint runs.
		if(hintShown) return;
		hintShown = true;
		foreach(Tile tile in tiles)
		{
			if(tile.drawTile != null)
			{
				tile.ShowHint();
			}
		}
	}
	
	public void HideHint()
	{
		if(!hintShown) return;
		hintShown = false;
		foreach(Tile tile in tiles)
		{
			if(tile.drawTile != null)
			{
				tile.HideHint();
			}
		}
	}

	void OnMouseDown()
	{
		// Presses over UI elements are ignored. The hit point becomes the start of the stroke
		// interpolated in Update.
		bool overObject = EventSystem.current.IsPointerOverGameObject();
		if(!complete && !overObject)
		{
			Ray ray = instance.gameCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if(boxCollider.Raycast(ray, out hitInfo, 100))
			{
				drawing = true;
				prevPos = hitInfo.point;
			}
		}
	}
	
	void OnMouseUp()
	{
		if(drawing)
		{
			drawing = false;
			// Assumed complete, then reset to false by any unlocked tile that fails, so the win
			// fires only when every remaining tile passes.
			complete = true;

			float delay = 0;

			int tilesCount = 0;
			PageInfo pageInfo = ProfilesManager.currentProfile.currentPageInfo;
			int noteIndex = 0;

			foreach(Tile tile in tiles)
			{
				if(!tile.locked && tile.drawTile != null)
				{
					float shapeAccuracy = 0;
					float pathAccuracy = 0;
					tile.drawTile.ComparePixels(out shapeAccuracy, out pathAccuracy);

					float drawAccuracy = 0; //painted enough
					float minPathAccuracy = 0; //painted not too far from the right lines
					// Each difficulty has its own coverage and path thresholds.
					switch(Settings.difficulty)
					{
						case Difficulty.Easy:
							drawAccuracy = Settings.easyDrawAccuracy;
							minPathAccuracy = Settings.easyPathAccuracy;
							break;
						case Difficulty.Normal:
							drawAccuracy = Settings.normalDrawAccuracy;
							minPathAccuracy = Settings.normalPathAccuracy;
							break;
						case Difficulty.Hard:
							drawAccuracy = Settings.hardDrawAccuracy;
							minPathAccuracy = Settings.hardPathAccuracy;
							break;
					}
					
					if(shapeAccuracy >= drawAccuracy && pathAccuracy >= minPathAccuracy)
					{
						tile.Lock(delay);

						if(tile.drawTile.wasClear) tilesCount++;

						//play tile sound
						SoundManager.PlaySoundFX("Note" + pageInfo.notes[noteIndex], delay);
						noteIndex++;
						// Notes wrap around the page's note list when there are more passing tiles
						// than notes.
						if(noteIndex == pageInfo.notes.Length) noteIndex = 0;

						// Each passing tile adds 0.2 s, so locks and notes stagger: three passes
						// play at 0, 0.2 and 0.4, and the win comes at 0.6 + 0.4 = 1.0 s.
						delay += 0.2f;
					}
					else
					{
						// Lerp clamps t, so accuracies whose product reaches 0.75 show full
						// nearColor. For example, 0.6 * 0.5 = 0.3 gives t = 0.4.
						UnityEngine.Color backColor = UnityEngine.Color.Lerp(DrawTile.clearColor, DrawTile.nearColor, shapeAccuracy * pathAccuracy / 0.75f);
						tile.drawTile.SetBackColor(backColor, 0);
						complete = false;
					}

					//check whether the whole tile is drawn
					if(tile.drawTile.isWholeDrawn && OnWholeTileDrawn != null) OnWholeTileDrawn();
					
					// Recorded for the next release's tilesCount check.
					tile.drawTile.wasClear = !tile.drawTile.wasDrawn;
				}
			}
			
			if(OnMove != null) OnMove();
			if(tilesCount > 0 && OnTileDrawn != null) OnTileDrawn(tilesCount);

			if(complete)
			{
				HideLines(delay + 0.4f);
				Invoke("DeferredFireWin", delay + 0.4f);
			}
		}
	}

	void DeferredFireWin()
	{
		SoundManager.PlaySoundFX(SoundFX.Open, 0);
		
		if(OnWin != null) OnWin();
	}
	
	void Update()
	{
		// A touch that begins over a UI element ends any stroke in progress.
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				if(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
				{
					drawing = false;
				}
			}
		}

		if(drawing)
		{
			Ray ray = instance.gameCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if(boxCollider.Raycast(ray, out hitInfo, 100))
			{
				Vector2 pos = hitInfo.point;
				//interpolate between current and prev position
				int count = (int)Mathf.Round(Vector2.Distance(prevPos, pos) * 100 / Tile.handBrushDistance);
				count = Mathf.Max(count, 1);
				for(int i = 0; i < count; i++)
				{
					Vector2 point = Vector2.Lerp(prevPos, pos, (1f / count) * (i + 1));
					foreach(Tile tile in tiles)
					{
						if(tile.drawTile != null)
						{
							// Converts the world hit into the tile's pixel space by undoing
							// gameScale, adding the DrawTile's drawDelta and scaling by 100 pixels
							// per unit.
							int recalc_x = (int)Mathf.Round((point.x / gameScale + tile.drawTile.drawDelta.x) * 100);
							int recalc_y = (int)Mathf.Round((point.y / gameScale + tile.drawTile.drawDelta.y) * 100);
							Vector2 recalcPos = new Vector2(recalc_x, recalc_y);
							tile.drawTile.DrawPoint(recalcPos);
						}
					}
				}
				prevPos = pos;
			}
		}
	}

	public void ShowLines()
	{
		if(linesShown) return;
		linesShown = true;
		
		if(linesTween != null) HOTween.Kill(linesTween);
		// Starts from the colour currently shown, so an interrupted fade continues without a jump.
		linesStartColor = linesCurrColor;
		linesEndColor = Settings.gridColor;
		linesFactor = 0;
		TweenParms parms = new TweenParms();
		parms.Prop("linesFactor", 1f);
		parms.Ease(EaseType.EaseOutCubic);
		parms.OnUpdate(LinesTweenUpdate);
		parms.OnComplete(LinesTweenComplete);
		linesTween = HOTween.To(this, 0.4f, parms);
	}
	
	public void HideLines(float delay)
	{
		if(!linesShown) return;
		linesShown = false;
		
		if(linesTween != null) HOTween.Kill(linesTween);
		linesStartColor = linesCurrColor;
		linesEndColor = Settings.gridColor;
		// Fades to the grid colour at zero alpha after the given delay, over 0.4 s.
		linesEndColor.a = 0;
		linesFactor = 0;
		TweenParms parms = new TweenParms();
		parms.Prop("linesFactor", 1f);
		parms.Ease(EaseType.EaseOutCubic);
		parms.Delay(delay);
		parms.OnUpdate(LinesTweenUpdate);
		parms.OnComplete(LinesTweenComplete);
		linesTween = HOTween.To(this, 0.4f, parms);
	}
	
	void LinesTweenUpdate()
	{
		linesCurrColor = UnityEngine.Color.Lerp(linesStartColor, linesEndColor, linesFactor);
		foreach(SpriteRenderer lineRenderer in lineRenderers)
		{
			lineRenderer.color = linesCurrColor;
		}
	}

	void LinesTweenComplete()
	{
		// Clearing the reference tells the other methods there is no tween left to kill.
		linesTween = null;
	}
}
