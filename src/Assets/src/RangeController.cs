/*
 * Sizes and styles the minimum and maximum range sprites around an element. init scales each ring
 * from the element width and the requested range. A ring whose range is not positive is destroyed,
 * and every later setter skips it through its null check. The component disables itself in Awake
 * and is driven only through its methods.
 */
using UnityEngine;

public class RangeController: MonoBehaviour {
	#region Fields
	private SpriteRenderer maxRangeSpRend;
	private SpriteRenderer minRangeSpRend;
	/// <summary>
	/// Tile-shape constants computed once from Constants.HYPOTENUSE_TILE_SIZE; setRange combines
	/// the scale of one tile with a per-unit step.
	/// </summary>
	private static readonly float angleR = Mathf.Atan(0.595454545454545411f);
	private static readonly float scale1TileX = Mathf.Cos(RangeController.angleR) * Constants.HYPOTENUSE_TILE_SIZE/1.5f*2; 
	private static readonly float scale1TileY = Mathf.Sin(RangeController.angleR) * Constants.HYPOTENUSE_TILE_SIZE/1.5f*2;
	private static readonly float distX = Mathf.Acos(RangeController.angleR) * Mathf.Sqrt (Mathf.Pow(RangeController.scale1TileX / 2f, 2f) + Mathf.Pow(RangeController.scale1TileY / 2f, 2f)) * 2;
	private static readonly float distY = Mathf.Asin(RangeController.angleR) * Mathf.Sqrt (Mathf.Pow(RangeController.scale1TileX / 2f, 2f) + Mathf.Pow(RangeController.scale1TileY / 2f, 2f)) * 2;
	private bool didDoAwake = false;
	private float offsetx;
	private float offsety; //Offset neded when the elements is par size
	#endregion
	#region Methods
	// Use this for initialization
	void Awake () {
		useGUILayout = false;
		enabled = false; //No GUI so disable it
		this.minRangeSpRend = this.transform.FindChild("MinRange").GetComponent<SpriteRenderer>();
		this.maxRangeSpRend = this.transform.FindChild("MaxRange").GetComponent<SpriteRenderer>();
		minRangeSpRend.enabled = false;
		maxRangeSpRend.enabled = false;
		didDoAwake = true;
	}

	/// <summary>
	/// Both ranges grow by half the element width using integer division, so width 3 with max range
	/// 2 gives 3. Even widths also shift the offsets by subtracting from their current values.
	/// </summary>
	public bool init(int eWidth, int eHeight, int maxRange, int minRange = 0) {
		// size range according to the that of the element and the range asked.
		maxRange += eWidth/2; //WideOfElement/2 of range always
        if (eWidth % 2 == 0){
			offsetx -= 0.1375f;
			offsety -= 0.081875f;
		}
        
        // init can be called before Awake has run, and the sprite fields are needed below.
        if (!didDoAwake){
			Awake();
		}
		if (minRange > 0){
			minRange += eWidth/2;
			setRange(minRange, minRangeSpRend.transform);
		}else{
			// The ring is removed from GenericSpriteRendererCtrl before its object is destroyed.
			// The field is then nulled so show and the setters skip it.
			this.GetComponent<GenericSpriteRendererCtrl>().remove (this.minRangeSpRend);
			UnityEngine.Object.DestroyImmediate(this.minRangeSpRend.gameObject);
			this.minRangeSpRend = null;
		}
		if (maxRange > 0){
			setRange(maxRange, maxRangeSpRend.transform);
		}else{
			this.GetComponent<GenericSpriteRendererCtrl>().remove (this.maxRangeSpRend);
			UnityEngine.Object.DestroyImmediate(this.maxRangeSpRend.gameObject);
			this.maxRangeSpRend = null;
		}
		return true;
	}

	public void setRange(int range, Transform rangeT) {
		// Each range unit adds one tile scale plus one step, and one more tile scale is added on
		// top. For example, range 3 gives 4 scale1TileX + 3 distX + offsetx on x.
		CSTransform.setScale(rangeT, (scale1TileX + distX) * range + scale1TileX + offsetx,  (scale1TileY + distY) * range + scale1TileY + offsety);
		
	}

	public void show(bool show) {
		if (minRangeSpRend != null) {
			minRangeSpRend.enabled = show;
		}
		if (maxRangeSpRend != null) {
			maxRangeSpRend.enabled = show;
		}
	}

	public void setColor(Color c) {
		if (minRangeSpRend != null) {
			CSSpriteRenderer.setColor(minRangeSpRend, c);
		}
		if (maxRangeSpRend != null) {
			CSSpriteRenderer.setColor(maxRangeSpRend, c);
		}
	}

	public void setColor(float r, float g, float b, float alpha = 1) {
		if (minRangeSpRend != null) {
			CSSpriteRenderer.setColor(minRangeSpRend, r, g, b, alpha);
		}
		if (maxRangeSpRend != null) {
			CSSpriteRenderer.setColor(maxRangeSpRend, r, g, b, alpha);
		}
	}
	public void setLayer(string layer) {
		if (minRangeSpRend != null) {
			minRangeSpRend.sortingLayerName = layer;
		}
		if (maxRangeSpRend != null) {
			maxRangeSpRend.sortingLayerName = layer;
		}
	}

	public void setSorteringOrder(int order) {
		if (minRangeSpRend != null) {
			minRangeSpRend.sortingOrder = order;
		}
		if (maxRangeSpRend != null) {
			maxRangeSpRend.sortingOrder = order;
		}
	}

	public void setRotationAngle(float angleD) {
		if (this.minRangeSpRend != null) {
			CSTransform.setRotationZ(minRangeSpRend.transform, angleD);
		}
		if (this.maxRangeSpRend != null) {
			CSTransform.setRotationZ(maxRangeSpRend.transform, angleD);
		}
	}
	#endregion

}
