/*
 * Renders one tile's target shape into a size×size texture. It clears the pixels, stamps a brush
 * texture along each line, arc and Bezier in its TileInfo, collects in-bounds stamp centres into
 * path, then uploads the texture. Hidden tiles get a child DrawTile for the player to draw on and
 * start with the shape invisible. Lock reveals the shape and hides the draw layer, and Reset does
 * the reverse. Shape alpha is 1 when shown, 0.2 when hidden with a hint, and 0 otherwise, faded
 * over 0.4 s by tweening showFactor. The static size and brush values are shared by all tiles and
 * are assigned by Game before it instantiates them.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class Tile : MonoBehaviour
{
	public static Color shapeColor = new Color(1.00f, 1.00f, 1.00f, 1.00f);
	
	/// <summary>
	/// Read in Awake for the texture size; changing it later doesn't resize tiles that already
	/// exist.
	/// </summary>
	public static int size = 512;
	
	/// <summary>
	/// Selects the Game/brush_NxN texture loaded in Start, so it must match an existing brush
	/// resource.
	/// </summary>
	public static int brushSize = 100;
	
	/// <summary>
	/// Pixel spacing between brush stamps when rendering shapes; handBrushDistance spaces the
	/// player's stroke points in Game.
	/// </summary>
	public static int brushDistance = 10;
	
	public static int handBrushDistance = 10;

	[HideInInspector] public TileInfo info;

	/// <summary>
	/// Row-major, with pixel (x, y) at index y * size + x.
	/// </summary>
	[HideInInspector] public Color32[] pixels;

	[HideInInspector] public bool locked;

	[HideInInspector] public DrawTile drawTile;
	
	/// <summary>
	/// Stamp centres in pixel coordinates that fall inside the texture. For lines and Beziers, the
	/// start point is stamped but not recorded.
	/// </summary>
	[HideInInspector] public List<Vector2> path;

	private SpriteRenderer spriteRenderer;
	
	private Texture2D texture;

	private Color32[] brushPixels;

	private bool hintShown;

	/// <summary>
	/// Public so HOTween can animate it by name.
	/// </summary>
	[HideInInspector] public float showFactor;
	private Tweener showTween;
	private Color showStartColor;
	private Color showEndColor;
	private bool shown = true;
	
	void Awake()
	{
		texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
		texture.wrapMode = TextureWrapMode.Clamp;
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
	}
	
	void Start()
	{
		Texture2D brushTex = Resources.Load<Texture2D>("Game/brush_" + brushSize + "x" + brushSize);
		brushPixels = brushTex.GetPixels32();
		
		//fill texture
		pixels = new Color32[size * size];
		for(int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = new Color32(0, 0, 0, 0);
		}

		//draw shapes
		path = new List<Vector2>();
		foreach(ShapeInfo shapeInfo in info.shapes)
		{
			switch(shapeInfo.type)
			{
				case ShapeType.Line:
					DrawLine((LineShapeInfo)shapeInfo);
					break;
				case ShapeType.Arc:
					DrawArc((ArcShapeInfo)shapeInfo);
					break;
				case ShapeType.Bezier:
					DrawBezier((BezierShapeInfo)shapeInfo);
					break;
			}
		}

		//apply texture
		texture.SetPixels32(pixels);
		texture.Apply();

		//create hidden tile and set up hidden state if needed
		if(info.type == TileType.Hidden)
		{
			GameObject drawTileObject = Instantiate(Resources.Load<GameObject>("Game/DrawTile"));
			drawTileObject.name = "DrawTile";
			drawTileObject.transform.SetParent(transform, false);
			drawTile = drawTileObject.GetComponent<DrawTile>();
			drawTile.sampleTile = this;
			// The shape starts transparent, and shown is false, so only a hint or Lock makes it
			// visible.
			spriteRenderer.color = new Color(shapeColor.r, shapeColor.g, shapeColor.b, 0);
			shown = false;
		}

		UpdateColors();
	}
	
	public void UpdateColors()
	{
		showEndColor = shapeColor;
		// Sets the target alpha immediately, without a tween.
		showEndColor.a = shown ? 1 : (hintShown ? 0.2f : 0);
		spriteRenderer.color = showEndColor;
		if(drawTile != null) drawTile.UpdateColors();
	}

	public void Reset()
	{
		locked = false;
		// Assumes drawTile exists; Game calls this only for tiles that have one. Lock has the same
		// requirement.
		drawTile.Clear();
		Hide();
		drawTile.Show(0);
	}

	public void Lock(float delay = 0)
	{
		locked = true;
		drawTile.SetBackColor(DrawTile.successColor, delay);
		Show(delay);
		drawTile.Hide(delay);
	}

	public void Clear()
	{
		for(int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = new Color32(0, 0, 0, 0);
		}
		// Only the shape texture is cleared; path is left unchanged.
		texture.SetPixels32(pixels);
		texture.Apply();
	}
	
	private void DrawPoint(Vector2 pt)
	{
		// Top-left corner of a brush square centred on pt; pixels outside the texture are skipped.
		int x = (int)pt.x - brushSize / 2;
		int y = (int)pt.y - brushSize / 2;

		for(int column = 0; column < brushSize; column++)
		{
			for(int row = 0; row < brushSize; row++)
			{
				if(x + column >= 0 && x + column < size &&
				   y + row >= 0 && y + row < size)
				{
					//take the stronger pixel and add up alpha
					Color32 originPx = pixels[(y + row) * size + x + column];
					Color32 brushPx = brushPixels[row * brushSize + column];
					// Keeps the colour of whichever pixel has the higher alpha and sums the two
					// alphas, capped at 255. For example, 200 and 100 give the original colour at
					// 255.
					Color32 recPx = originPx.a > brushPx.a ? originPx : brushPx;
					int a = originPx.a + brushPx.a;
					if(a > 255) a = 255;
					recPx.a = (byte)a;
					pixels[(y + row) * size + x + column] = recPx;
				}
			}
		}
	}

	private void DrawLine(LineShapeInfo shapeInfo)
	{
		Vector2 pt1 = new Vector2(shapeInfo.pos1.x * size, shapeInfo.pos1.y * size);
		Vector2 pt2 = new Vector2(shapeInfo.pos2.x * size, shapeInfo.pos2.y * size);

		// For example, 165 pixels at spacing 4 gives 41 stamps after the start point.
		int count = (int)Mathf.Round(Vector2.Distance(pt1, pt2) / brushDistance);
		count = Mathf.Max(count, 1);
		DrawPoint(pt1);
		for(int i = 0; i < count; i++)
		{
			Vector2 point = Vector2.Lerp(pt1, pt2, (1f / count) * (i + 1));
			DrawPoint(point);
			if(point.x >= 0 && point.x < size && point.y >= 0 && point.y < size)
				path.Add(point);
		}
	}

	private void DrawArc(ArcShapeInfo shapeInfo)
	{
		Vector2 center = new Vector2(shapeInfo.center.x * size, shapeInfo.center.y * size);
		float radius_x = shapeInfo.radius.x * size;
		float radius_y = shapeInfo.radius.y * size;
		float d_angle = shapeInfo.toAngle - shapeInfo.fromAngle;
		// Arc length is estimated with the larger radius. The loop is inclusive, so both ends are
		// stamped: 90 degrees with radius 82.5 gives about 129.6 pixels, 32 steps of 2.8125
		// degrees and 33 stamps.
		float length = d_angle * Mathf.Deg2Rad * Mathf.Max(radius_x, radius_y);
		int count = (int)Mathf.Round(length / brushDistance);
		float inc = d_angle / count;
		float angle = shapeInfo.fromAngle;
		for(int i = 0; i <= count; i++)
		{
			Vector2 point = new Vector2(
				center.x + radius_x * Mathf.Cos(angle * Mathf.Deg2Rad),
				center.y + radius_y * Mathf.Sin(angle * Mathf.Deg2Rad)
			);
			DrawPoint(point);
			angle += inc;
			if(point.x >= 0 && point.x < size && point.y >= 0 && point.y < size)
				path.Add(point);
		}
	}

	private void DrawBezier(BezierShapeInfo shapeInfo)
	{
		Vector2 pt1 = new Vector2(shapeInfo.pos1.x * size, shapeInfo.pos1.y * size);
		Vector2 pt2 = new Vector2(shapeInfo.pos2.x * size, shapeInfo.pos2.y * size);
		Vector2 pt3 = new Vector2(shapeInfo.pos3.x * size, shapeInfo.pos3.y * size);
		Vector2 pt4 = new Vector2(shapeInfo.pos4.x * size, shapeInfo.pos4.y * size);

		Bezier bezier = new Bezier(new Vector2[] { pt1, pt2, pt3, pt4 });
		float length = bezier.GetLength();
		int count = (int)Mathf.Round(length / brushDistance);
		count = Mathf.Max(count, 1);

		DrawPoint(pt1);
		
		for(int i = 0; i < count; i++)
		{
			// Sampling by arc length rather than by the curve parameter keeps the stamps evenly
			// spaced.
			Vector2 point = bezier.GetPointByLength(length * (1f / count) * (i + 1));
			DrawPoint(point);
			if(point.x >= 0 && point.x < size && point.y >= 0 && point.y < size)
				path.Add(point);
		}
	}
	
	public void Show(float delay = 0)
	{
		if(shown) return;
		shown = true;
		StartShowTween(delay);
	}
	
	public void Hide(float delay = 0)
	{
		if(!shown) return;
		shown = false;
		StartShowTween(delay);
	}

	public void ShowHint(float delay = 0)
	{
		if(hintShown) return;
		hintShown = true;
		// The fade runs only while the shape is hidden; a shown shape stays at full alpha.
		if(!shown) StartShowTween(delay);
	}
	public void HideHint(float delay = 0)
	{
		if(!hintShown) return;
		hintShown = false;
		if(!shown) StartShowTween(delay);
	}

	void StartShowTween(float delay = 0)
	{
		if(showTween != null) HOTween.Kill(showTween);
		// Starts from the renderer's current colour so an interrupted fade continues smoothly.
		showStartColor = spriteRenderer.color;
		showEndColor = shapeColor;
		showEndColor.a = shown ? 1 : (hintShown ? 0.2f : 0);
		showFactor = 0;
		TweenParms parms = new TweenParms();
		parms.Prop("showFactor", 1f);
		parms.Ease(EaseType.EaseOutCubic);
		parms.Delay(delay);
		parms.OnUpdate(ShowTweenUpdate);
		parms.OnComplete(ShowTweenComplete);
		showTween = HOTween.To(this, 0.4f, parms);
	}

	void ShowTweenUpdate()
	{
		Color color = UnityEngine.Color.Lerp(showStartColor, showEndColor, showFactor);
		spriteRenderer.color = color;
	}
	
	void ShowTweenComplete()
	{
		showTween = null;
	}
}
