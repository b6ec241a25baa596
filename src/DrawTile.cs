/*
 * Lets the player paint over a square sprite and scores the painting against a sample tile.
 * DrawPoint queues points in tile pixel coordinates, and Update stamps up to 20 of them per frame
 * into the shared pixels buffer, which it uploads to the texture once per frame. ComparePixels
 * measures that buffer against sampleTile's pixels and path, then sets isWholeDrawn and needClear
 * using thresholds for the current difficulty. Background and shape colours fade through HOTween
 * tweens, which drive the public fields backFactor and showFactor by name.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class DrawTile : MonoBehaviour
{
	public GameObject back;

	[HideInInspector]
	public Tile sampleTile;
	[HideInInspector]
	public Color32[] pixels;
	[HideInInspector]
	public Vector2 drawDelta;
	[HideInInspector]
	public bool wasDrawn;
	[HideInInspector]
	public bool wasClear = true;
	[HideInInspector]
	public bool isWholeDrawn;
	[HideInInspector]
	public bool needClear;
	[HideInInspector]
	public float backFactor;
		
	private SpriteRenderer spriteRenderer;
	private Texture2D texture;
	private Color32[] brushPixels;
	private List<Vector2> pointsQueue = new List<Vector2>();
	private bool needApply;

	private SpriteRenderer backSpriteRenderer;
	private Tweener backTween;
	private Color backStartColor;
	private Color backEndColor;

	private bool shown = true;
	[HideInInspector]
	public float showFactor;
	private Tweener showTween;
	private Color showStartColor;
	private Color showEndColor;

	/// <summary>
	/// The three colours share the same RGB and differ only in alpha; Clear fades the background to
	/// clearColor.
	/// </summary>
	public static Color clearColor = new Color(1f, 0.5f, 0.5f, 1f);
	public static Color nearColor = new Color(1f, 0.5f, 0.5f, 0.25f);
	public static Color successColor = new Color(1f, 0.5f, 0.5f, 0f);

	/// <summary>
	/// Awake creates the texture and looks up the background renderer before Start runs, because
	/// Start ends with Clear, which needs both.
	/// </summary>
	void Awake()
	{
		backSpriteRenderer = back.GetComponent<SpriteRenderer>();

		texture = new Texture2D(Tile.size, Tile.size, TextureFormat.ARGB32, false);
		texture.wrapMode = TextureWrapMode.Clamp;
		// Sprite.Create uses 100 pixels per unit by default, so a tile spans Tile.size / 100 world
		// units.
		Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, Tile.size, Tile.size), new Vector2(0.5f, 0.5f));
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
	}

	void Start()
	{
		float backScale = Tile.size / 100f;
		back.transform.localScale = new Vector3(backScale, backScale, 1f);
            
		// This is the negated sample position minus half the tile's world size. For example, with
		// Tile.size 200 and a sample at local x 0.3, drawDelta.x = -(0.3 - 1) = 0.7.
		drawDelta = new Vector2(-(sampleTile.transform.localPosition.x - Tile.size / 100f / 2), -(sampleTile.transform.localPosition.y - Tile.size / 100f / 2));

		// The brush image must be brushSize by brushSize pixels, because DrawBrush indexes
		// brushPixels as y * brushSize + x.
		Texture2D brushTexture = Resources.Load<Texture2D>("Game/hand_brush_" + Tile.brushSize + "x" + Tile.brushSize);
		brushPixels = brushTexture.GetPixels32();

		// pixels is allocated here, so Clear and ComparePixels can only be used after Start.
		pixels = new Color32[Tile.size * Tile.size];

		Clear();
	}

	/// <summary>
	/// Applies the colours at once, keeping the background's current alpha. A running background
	/// tween keeps lerping toward its old end colour, while a running show tween picks up the new
	/// showEndColor.
	/// </summary>
	public void UpdateColors()
	{
		float a = backSpriteRenderer.color.a;
		Color backColor = clearColor;
		backColor.a = a;
		backSpriteRenderer.color = backColor;

		showEndColor = Tile.shapeColor;
		showEndColor.a = shown ? 1f : 0f;
		spriteRenderer.color = showEndColor;
	}
		    
	public void Clear()
	{
		pointsQueue.Clear();

		wasClear = true;
		wasDrawn = false;
		isWholeDrawn = false;
		needClear = false;

		for (int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = new Color32(0, 0, 0, 0);
		}
		texture.SetPixels32(pixels);
		texture.Apply();

		SetBackColor(clearColor);
	}

	public void DrawPoint(Vector2 pt)
	{
		// Points up to half a brush outside the tile are still queued, since their stamp overlaps
		// the tile. With brushSize 16, this accepts -8 < x < size + 8.
		if (pt.x > -Tile.brushSize / 2 && pt.x < Tile.size + Tile.brushSize / 2 && pt.y > -Tile.brushSize / 2 && pt.y < Tile.size + Tile.brushSize / 2)
		{
			pointsQueue.Add(pt);
		}
	}

	private void DrawBrush(Vector2 pt)
	{
		// This is the brush's lower-left corner; each brush pixel that falls outside the tile is
		// skipped on its own.
		int xLeft = (int)pt.x - Tile.brushSize / 2;
		int yLeft = (int)pt.y - Tile.brushSize / 2;

		for (int x = 0; x < Tile.brushSize; x++)
		{
			for (int y = 0; y < Tile.brushSize; y++)
			{
				if (xLeft + x >= 0 && xLeft + x < Tile.size && yLeft + y >= 0 && yLeft + y < Tile.size)
				{
					Color32 tilePixel = pixels[(yLeft + y) * Tile.size + xLeft + x];
					Color32 brushPixel = brushPixels[y * Tile.brushSize + x];

					// The higher alpha wins, so a new stroke never fades a pixel that is already
					// painted; on a tie the brush pixel is used.
					Color32 pixel = tilePixel.a > brushPixel.a ? tilePixel : brushPixel;
					pixels[(yLeft + y) * Tile.size + xLeft + x] = pixel;
				}
			}
		}

		wasDrawn = true;
		needApply = true;
	}

	private void ApplyDraws()
	{
		if (needApply)
		{
			texture.SetPixels32(pixels);
			texture.Apply();
			needApply = false;
		}
	}

	void Update()
	{
		if (pointsQueue.Count > 0)
		{
			// At most 20 points are drawn per frame, so a long stroke spreads over several frames.
			// Taking from index 0 keeps points in the order they arrived.
			for (int i = 0; i < 20 && pointsQueue.Count > 0; i++)
			{
				Vector2 pt = pointsQueue[0];
				DrawBrush(pt);
				pointsQueue.RemoveAt(0);
			}

			ApplyDraws();
		}
	}
								    
	/// <summary>
	/// drawPercent = r * q, where r is the share of drawn pixels that lie on the sample and q is
	/// the drawn-to-sample count ratio folded to 1 or less and then squared. For example, with 1000
	/// sample pixels, 800 drawn and 720 correct: q = 0.8, squared 0.64; r = 0.9; result 0.576. With
	/// 1250 drawn, q folds to 0.8 as well.
	/// </summary>
	public void ComparePixels(out float drawPercent, out float pathPercent)
	{
		int correctCount = 0;
		int drawsCount = 0;
		int sampleCount = 0;
		for (int i = 0; i < sampleTile.pixels.Length; i++)
		{
			if (sampleTile.pixels[i].a > 0 && pixels[i].a > 0)
			{
				correctCount++;
			}

			if (pixels[i].a > 0)
			{
				drawsCount++;
			}
			if (sampleTile.pixels[i].a > 0)
			{
				sampleCount++;
			}
		}

		drawPercent = 0f;
		if (drawsCount > 0 && sampleCount > 0)
		{
			float q = (float)drawsCount / (float)sampleCount;
			if (q > 1f)
			{
				q = 1f / q;
			}
			q *= q;

			float r = (float)correctCount / (float)drawsCount;

			drawPercent = r * q;
		}

		// isWholeDrawn is true only when every pixel of the tile has alpha above zero.
		isWholeDrawn = drawsCount == sampleTile.pixels.Length;

		int correctPathCount = 0;
		foreach (Vector2 pt in sampleTile.path)
		{
			// Path coordinates are truncated to integers and must lie inside the tile, or the
			// index runs out of range.
			int ptIndex = (int)pt.y * Tile.size + (int)pt.x;
			if (pixels[ptIndex].a > 0)
			{
				correctPathCount++;
			}
		}

		pathPercent = 0f;
		if (sampleTile.path.Count > 0)
		{
			pathPercent = (float)correctPathCount / (float)sampleTile.path.Count;
		}

		needClear = false;
            
		// The stroke is judged only once it covers at least as many pixels as the sample; before
		// that needClear stays false. A difficulty not listed here leaves both thresholds at 0, so
		// needClear is never set.
		if (drawsCount >= sampleCount) 
		{
			float drawAccuracy = 0f;
			float pathAccuracy = 0f;
			switch (Settings.difficulty)
			{
			case Difficulty.Easy:
				drawAccuracy = Settings.easyDrawAccuracy;
				pathAccuracy = Settings.easyPathAccuracy;
				break;
			case Difficulty.Normal:
				drawAccuracy = Settings.normalDrawAccuracy;
				pathAccuracy = Settings.normalPathAccuracy;
				break;
			case Difficulty.Hard:
				drawAccuracy = Settings.hardDrawAccuracy;
				pathAccuracy = Settings.hardPathAccuracy;
				break;
			}

			if (drawPercent < drawAccuracy || pathPercent < pathAccuracy)
			{
				needClear = true;
			}
		}
	}
		
	/// <summary>
	/// Kills any running fade and restarts from the current colour, so repeated calls chain without
	/// jumps. The tween writes backFactor by its string name, so that field must stay public and
	/// keep its name.
	/// </summary>
	public void SetBackColor(Color color, float delay = 0f)
	{
		if (backTween != null)
		{
			HOTween.Kill(backTween);
		}

		backStartColor = backSpriteRenderer.color;
		backEndColor = color;
		backFactor = 0f;
		TweenParms parms = new TweenParms().
			Prop("backFactor", 1f).
				Ease(EaseType.EaseOutCubic).
					Delay(delay).
						OnUpdate(BackTweenUpdate).
							OnComplete(BackTweenComplete);
		backTween = HOTween.To(this, 0.4f, parms);
	}
	private void BackTweenUpdate()
	{
		Color color = Color.Lerp(backStartColor, backEndColor, backFactor);
		backSpriteRenderer.color = color;
	}
	private void BackTweenComplete()
	{
		backTween = null;
	}

	/// <summary>
	/// Show and Hide do nothing if the tile is already in the requested state; otherwise they fade
	/// toward shapeColor with alpha 1 or 0.
	/// </summary>
	public void Show(float delay = 0f)
	{
		if (shown)
		{
			return;
		}
		shown = true;
		StartShowTween(delay);
	}
	public void Hide(float delay = 0f)
	{
		if (!shown)
		{
			return;
		}
		shown = false;
		StartShowTween(delay);
	}

	/// <summary>
	/// Like SetBackColor, this starts from the renderer's current colour, and it relies on
	/// showFactor's name over 0.4 seconds.
	/// </summary>
	private void StartShowTween(float delay = 0f)
	{
		if (showTween != null)
		{
			HOTween.Kill(showTween);
		}
	
		showStartColor = spriteRenderer.color;
		showEndColor = Tile.shapeColor;
		showEndColor.a = shown ? 1f : 0f;
		showFactor = 0f;
		TweenParms parms = new TweenParms().
			Prop("showFactor", 1f).
				Ease(EaseType.EaseOutCubic).
					Delay(delay).
						OnUpdate(ShowTweenUpdate).
							OnComplete(ShowTweenComplete);
		showTween = HOTween.To(this, 0.4f, parms);
	}
	private void ShowTweenUpdate()
	{
		Color color = Color.Lerp(showStartColor, showEndColor, showFactor);
		spriteRenderer.color = color;
	}
	private void ShowTweenComplete()
	{
		showTween = null;
	}
}
