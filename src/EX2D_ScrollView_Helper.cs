/*
 * Lays out item GameObjects inside an EX2D_ScrollView on the same GameObject. Items go in rows of
 * m_Line for vertical scrolling, or in columns of m_Line for horizontal scrolling. Items sit in
 * two lists: active ones, which get slot positions, and excluded ones, which Filter hides. Adding,
 * removing, sorting or filtering recomputes each active item's local position from the start
 * position, margins and item size, then updates the scroll range and the clip rectangle. When a
 * listItemCreator is assigned, repositioning is handed to it instead. Geometry helpers give item
 * and view rectangles relative to GUIManager's position, or normalised to the GUI camera's view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EX2D_ScrollView_Helper : MonoBehaviour
{
	/// <summary>
	/// Component references that the ScrollView, Clipper and Orientation properties fetch lazily
	/// from this GameObject.
	/// </summary>
	private EX2D_ScrollView m_ScrollView;
	private GUIClip m_Clipper;
	private ScrollViewOrientationHandler m_Orientation;


	/// <summary>
	/// Hidden serialized values read only by OnDrawGizmos in the editor. There they fill
	/// m_ItemHeight, m_MarginHeight and the head and tail margins while those are still zero.
	/// </summary>
	[SerializeField, HideInInspector]
	private int	m_ItemSize;
	[SerializeField, HideInInspector]
	private int	m_Margin;
	[SerializeField, HideInInspector]
	private int	m_EndMargin;

	/// <summary>
	/// Item footprint and gaps in local units. Width and margin width set the step along x, height
	/// and margin height the step along y. With m_Line they drive the start position, item
	/// positions, line count and scroll range.
	/// </summary>
	[SerializeField]	private int	m_ItemWidth;
	[SerializeField]	private int	m_ItemHeight;
	[SerializeField]	private int	m_MarginWidth;
	[SerializeField]	private int	m_MarginHeight;
	/// <summary>
	/// Space before the first line and after the last line along the scroll axis. The head margin
	/// shifts every item; the tail margin only lengthens the scroll range.
	/// </summary>
	[SerializeField]	private int	m_HeadMargin;
	[SerializeField]	private int	m_TailMargin;
	/// <summary>
	/// Added to every computed item position; its z also joins the per-line depth.
	/// </summary>
	[SerializeField] 	private Vector3 m_ScrollItemOffset;
	/// <summary>
	/// Depth added per line index, so each later row or column sits m_ZStep further along z.
	/// </summary>
	[SerializeField]	private float m_ZStep;
	/// <summary>
	/// Items per row in vertical mode and per column in horizontal mode. The item index is divided
	/// by it, so it must be positive whenever positions are computed.
	/// </summary>
	[SerializeField]	private int m_Line = 1;

	/// <summary>
	/// When assigned, RepositionItems, OnScrollPosReseted and SetButtonsSoundEnable defer to this
	/// object instead of working on m_Items.
	/// </summary>
	[SerializeField]
	private EquipmentScrollViewListItemCreator listItemCreator;
	/// <summary>
	/// When true, positions and sizes come from each item's ListItemContainer instead of
	/// m_ItemWidth and m_ItemHeight.
	/// </summary>
	[SerializeField]
	private bool itemSizeIsVariable = false;	// アイテムが可変サイズであるか
	/// <summary>
	/// When true, items are scaled by viewSize / (itemSize * m_Line), capped at 1, so a full line
	/// fits across the view.
	/// </summary>
	[SerializeField]
	private bool itemFitToScrollView = false;		// アイテムをスクロールビューにフィットさせるか（性能低下注意）

	/// <summary>
	/// Lets UpdateColliderSize match the BoxCollider to the view size.
	/// </summary>
	[SerializeField]	private bool m_FitColliderToScrollView = true;

	/// <summary>
	/// Active items in display order; an item's index in this list is the slot index used by the
	/// position maths.
	/// </summary>
	private List<GameObject> m_Items = new List<GameObject>();
	/// <summary>
	/// Items hidden by Filter. They keep their instances and return to m_Items on the next Filter
	/// or on a non-destroying Clear.
	/// </summary>
	private List<GameObject> m_ExcludedItems = new List<GameObject>();

	/// <summary>
	/// Local centre of slot 0 before the head margin and offset are applied; set by
	/// UpdateStartPosition.
	/// </summary>
	private Vector2 m_StartPosition;

	/// <summary>
	/// Caches for ScrollViewAreaRect and GetItemSize. A zero width or zero x marks them stale, and
	/// OnScrollViewSizeUpdated resets them to that state.
	/// </summary>
	private Rect m_CachedScrollViewAreaRect;
	private Vector3 m_CachedItemSize;

	/// <summary>
	/// Set in Start; until then UpdateClipper only runs when forced.
	/// </summary>
	private bool m_Started = false;


	/// <summary>
	/// 1行に並べるアイテム数
	/// </summary>
	/// <value>The line.</value>
	public int Line { get { return m_Line; } }


	/// <summary>
	/// アクティブなアイテムリスト
	/// </summary>
	/// <value>The items.</value>
	public List<GameObject> Items
	{
		// The setter swaps in the caller's list reference without repositioning; call
		// RepositionItems afterwards to lay it out.
		get { return m_Items; }
		set	{ m_Items = value; }
	}


	public List<GameObject> ExcludedItems
	{
		get { return m_ExcludedItems; }
		set { m_ExcludedItems = value; }
	}


	public EX2D_ScrollView ScrollView
	{
		get
		{
			// Unity's null check also triggers a fresh lookup after the cached component has been
			// destroyed.
			if(m_ScrollView == null)
			{
				m_ScrollView = GetComponent<EX2D_ScrollView>();
			}
			return m_ScrollView;
		}
	}

	public GUIClip Clipper
	{
		get
		{
			if(m_Clipper == null)
			{
				m_Clipper = GetComponent<GUIClip>();
			}
			return m_Clipper;
		}
	}

	public ScrollViewOrientationHandler Orientation
	{
		get
		{
			if(m_Orientation == null)
			{
				m_Orientation = GetComponent<ScrollViewOrientationHandler>();
			}
			return m_Orientation;
		}
	}


	void Awake()
	{
		// UpdateClipper(false) does nothing here because m_Started is still false.
		UpdateStartPosition();
		UpdateClipper( false );
		// MinMaxRect with equal corners yields width 0, which ScrollViewAreaRect treats as not yet
		// computed.
		m_CachedScrollViewAreaRect = Rect.MinMaxRect( float.MinValue, float.MinValue, float.MinValue, float.MinValue );
		m_CachedItemSize = Vector3.zero;

		// Whenever the scroll view's transform changes, the cached rect and item size are dropped
		// and rebuilt on next use.
		ScrollView.ScrollViewTransformModified += OnScrollViewSizeUpdated;
	}

	void Start()
	{
		m_Started = true;
	}


	/// <summary>
	/// Clears both caches so the next ScrollViewAreaRect and GetItemSize calls recompute them from
	/// the new size and scale.
	/// </summary>
	public void OnScrollViewSizeUpdated( EX2D_ScrollView scrollView )
	{
		m_CachedScrollViewAreaRect = Rect.MinMaxRect( float.MinValue, float.MinValue, float.MinValue, float.MinValue );
		m_CachedItemSize = Vector3.zero;
	}

	/// <summary>
	/// Only forwards the reset to listItemCreator's culling list; without a creator it does
	/// nothing.
	/// </summary>
	public void OnScrollPosReseted()
	{
		if( listItemCreator != null )
		{
			listItemCreator.ResetCullingCandidateList();
		}
	}

	/// <summary>
	/// ｉ番目のアイテム位置を取得する
	/// アクティブアイテムリスト内のアイテムをすべて動かすことはできないので
	/// 次にアクティブアイテムリストに入るアイテムの位置を取得するには
	/// 取得したいindexにm_Items.Count(アクティブアイテム数)の値を渡す
	/// </summary>
	/// <returns>The item position.</returns>
	/// <param name="index">Index.</param>
	/// <param name="forceCulculate">If set to <c>true</c> force culculate.</param>
	public Vector3 GetItemPosition( int index, bool forceCulculate = false )
	{
		// Existing items report their actual local position, which can differ from the computed
		// slot while a tween is running. A null entry yields zero.
		if( index < Items.Count && !forceCulculate )
		{
			return Items[ index ] != null ? Items[ index ].transform.localPosition : Vector3.zero;
		}
		// アイテムインスタンスがない場合は新アイテム追加時の位置を計算して返す
		return CalculateItemPosition( index );
	}

	/// <summary>
	/// Line l = index / m_Line and place in line p = index % m_Line. For example, m_Line 3 and
	/// index 7 give l 2 and p 1, which is the third row and second column in vertical mode. Depth z
	/// is l * m_ZStep + offset z - 1.
	/// </summary>
	private Vector3 CalculateItemPosition( int index )
	{
		float x = 0, y = 0;
		int l = index / m_Line;
		int p = index % m_Line;
		// The variable path needs index inside Items because it reads the ListItemContainer of
		// every earlier item. New slots past the list use the fixed-size formulas.
		if( itemSizeIsVariable && index < Items.Count )
		{
			// リストアイテムサイズが可変の場合は1個ずつ計算する
			int totalItemSize = 0;
			int itemSpace = 0;
			if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
			{
				// Sums the heights of all earlier items. itemSpace ends as the width of the item
				// just before index, or 0 for index 0, and serves as the column step.
				for( int i = 0; i < index; i++ )
				{
					var container = Items[ i ].GetComponent<ListItemContainer>();
					totalItemSize += container.height;
					itemSpace = container.width;
				}
				x = m_StartPosition.x + ( itemSpace + m_MarginWidth ) * p + m_ScrollItemOffset.x;
				y = m_StartPosition.y - ( m_HeadMargin + totalItemSize + m_MarginHeight * l ) + m_ScrollItemOffset.y;
			}
			else
			{
				// Horizontal mirror: sums widths along x and uses the last earlier item's height
				// as the row step.
				for( int i = 0; i < index; i++ )
				{
					var container = Items[ i ].GetComponent<ListItemContainer>();
					totalItemSize += container.width;
					itemSpace = container.height;
				}
				x = -m_StartPosition.x + ( m_HeadMargin + totalItemSize + m_MarginWidth * l ) + m_ScrollItemOffset.x;
				y = m_StartPosition.y - ( itemSpace + m_MarginHeight ) * p + m_ScrollItemOffset.y;
			}
		}
		else
		{
			if( itemFitToScrollView )
			{
				if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
				{
					// Vertical fit factor is view width / (item width * m_Line), capped at 1. For
					// example, width 600, item 200 and m_Line 4 give 0.75. The row step is scaled
					// by it and the final x is multiplied by it.
					float itemFitScale = ScrollView.ScrollViewSize.x / ( m_ItemWidth * m_Line );
					itemFitScale = Mathf.Min( itemFitScale, 1f );

					x = m_StartPosition.x + ( m_ItemWidth + m_MarginWidth ) * p + m_ScrollItemOffset.x;
					y = m_StartPosition.y - ( m_HeadMargin + ( m_ItemHeight + m_MarginHeight ) * l * itemFitScale ) + m_ScrollItemOffset.y;

					Debug.Log( itemFitScale );
					return new Vector3( x * itemFitScale, y, l * m_ZStep + m_ScrollItemOffset.z - 1 );
				}

				// Horizontal fit uses view height over the line's total item height, capped at 1,
				// and scales only the column step.
				float itemFitScaleVert = ScrollView.ScrollViewSize.y / ( m_ItemHeight * m_Line );
				itemFitScaleVert = Mathf.Min( itemFitScaleVert, 1f );

				// In horizontal mode the column step uses the column index l, so items sharing a
				// column share an x position.
				x = -m_StartPosition.x + ( m_HeadMargin + ( m_ItemWidth + m_MarginWidth ) * l * itemFitScaleVert ) + m_ScrollItemOffset.x;
				y = m_StartPosition.y - ( m_ItemHeight + m_MarginHeight ) * p + m_ScrollItemOffset.y;
				return new Vector3( x, y, l * m_ZStep + m_ScrollItemOffset.z - 1 );
			}

			// Fixed-size layout: each step is item size plus margin. Vertical rows go down from
			// the start y; horizontal columns advance along x.
			if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
			{
				x = m_StartPosition.x + ( m_ItemWidth + m_MarginWidth ) * p + m_ScrollItemOffset.x;
				y = m_StartPosition.y - ( m_HeadMargin + ( m_ItemHeight + m_MarginHeight ) * l ) + m_ScrollItemOffset.y;
			}
			else
			{
				x = -m_StartPosition.x + ( m_HeadMargin + ( m_ItemWidth + m_MarginWidth ) * l ) + m_ScrollItemOffset.x;
				y = m_StartPosition.y - ( m_ItemHeight + m_MarginHeight ) * p + m_ScrollItemOffset.y;
			}
		}
		return new Vector3( x, y, l * m_ZStep + m_ScrollItemOffset.z - 1 );
	}


	/// <summary>
	/// 指定したアイテムがリストのビューエリア内に表示されているかどうかを返す
	/// </summary>
	/// <returns><c>true</c> if this instance is item displayed in view area the specified index; otherwise, <c>false</c>.</returns>
	/// <param name="index">Index.</param>
	public bool IsItemDisplayedInViewArea( int index )
	{
		// Both rects have their origin at GUIManager's position, so they can be compared directly.
		Rect viewArea = ScrollViewAreaRect();
		Rect itemRect = GetItemRect( index );

		// Only the scroll axis is tested. Strict comparisons mean an item that merely touches the
		// view edge counts as not displayed.
		if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
		{
			return viewArea.yMin < itemRect.yMax && itemRect.yMin < viewArea.yMax;
		}
		else
		{
			return viewArea.xMin < itemRect.xMax && itemRect.xMin < viewArea.xMax;
		}
	}

	/// <summary>
	/// アイテムのサイズを返す
	/// </summary>
	/// <returns>The item size.</returns>
	public Vector3 GetItemSize( int index = 0 )
	{
		// In variable mode, an index past Items falls through to the cached value. Only the
		// fixed-size branch fills that cache, so the result stays zero in this case.
		if( itemSizeIsVariable )
		{
			if( index < Items.Count )
			{
				var container = Items[ index ].GetComponent<ListItemContainer>();
				return Vector3.Scale( new Vector3( container.width, container.height, 0 ), transform.lossyScale );
			}
		}
		else if( m_CachedItemSize.x < float.Epsilon )
		{
			// The fixed size is scaled by lossyScale into world units and reused until
			// OnScrollViewSizeUpdated zeroes it.
			m_CachedItemSize = Vector3.Scale( new Vector3( m_ItemWidth, m_ItemHeight, 0 ), transform.lossyScale );
		}
		return m_CachedItemSize;
	}

	/// <summary>
	/// 指定したアイテムの領域を取得する
	/// 中心を原点とした座標系で取得される
	/// </summary>
	/// <returns>The item rect.</returns>
	/// <param name="index">Index.</param>
	public Rect GetItemRect( int index )
	{
		// Uses the computed slot rather than the item's current transform. It adds the locator's
		// local offset and this object's world position, then subtracts GUIManager's position,
		// giving the same space as ScrollViewAreaRect.
		Vector3 center = CalculateItemPosition( index ) + m_ScrollView.LocatorTransform.localPosition + transform.position - GUIManager.I.transform.position;
		Vector3 size = GetItemSize( index );
		return new Rect( center.x - size.x / 2, center.y - size.y / 2, size.x, size.y );
	}

	/// <summary>
	/// 指定したアイテムの領域を、画面左下を（0,0）、右上を（1,1）とした正規化座標系で取得する
	/// </summary>
	/// <returns>The item normalized rect.</returns>
	/// <param name="index">Index.</param>
	public Rect GetItemNormalizedRect( int index )
	{
		// Unlike GetItemRect, an existing item's actual transform position is used here.
		Vector3 center = GetItemPosition( index, false ) + m_ScrollView.LocatorTransform.localPosition + transform.position - GUIManager.I.transform.position;
		Vector3 size = GetItemSize( index );
		return CalculateNormalizedRect( center, size );
	}

	/// <summary>
	/// 次に追加されるアイテムの位置を取得する
	/// </summary>
	/// <returns>The item position.</returns>
	public Vector3 GetNextItemPosition()
	{
		// Index Items.Count is past the end of the list, so this returns the computed slot for the
		// next added item.
		return GetItemPosition( m_Items.Count );
	}

	/// <summary>
	/// 指定したアイテムがスクロールビューの先頭に表示されるように移動する
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="onTweenFinished">On tween finished.</param>
	public void SetItemTop( int index, Action onTweenFinished = null )
	{
		// Only existing items can be scrolled to the top.
		if( index >= Items.Count )
		{
			return;
		}
		Vector3 items = GetItemPosition( index, false );
		float scroll = 0;
		if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
		{
			// Scroll distance that brings the item's slot to the head position. With fixed sizes
			// and zero offset it equals (item height + margin) * l; for example, 110 * 2 = 220 for
			// the third row.
			scroll = -items.y + m_StartPosition.y - m_HeadMargin;
		}
		else
		{
			// Horizontal counterpart, built from x with the signs used for columns.
			scroll = -items.x - m_StartPosition.x + m_HeadMargin;
		}
		ScrollView.SetScrollPositionWithTween( scroll, 1, onTweenFinished );
	}


	/// <summary>
	/// Places slot 0 so a full line is centred across the view and the first line sits at the
	/// leading edge. Vertical example: item width 200, margin 10 and m_Line 3 give (210*3 - 10) *
	/// -0.5 + 100 = -210, so columns sit at -210, 0 and 210; view height 600 and item height 100
	/// give y 250. Variable mode reads Items[0]'s container.
	/// </summary>
	public void UpdateStartPosition()
	{
		if( itemSizeIsVariable && Items.Count != 0 )
		{
			var container = Items[ 0 ].GetComponent<ListItemContainer>();
			if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
			{
				m_StartPosition.x = ( ( container.width + m_MarginWidth ) * m_Line - m_MarginWidth ) * -0.5f + container.width * 0.5f;
				m_StartPosition.y = Mathf.RoundToInt( ScrollView.ScrollViewSize.y * 0.5f );
			}
			else
			{
				m_StartPosition.x = Mathf.RoundToInt( ScrollView.ScrollViewSize.x * 0.5f - container.width * 0.5f );
				m_StartPosition.y = ( ( container.height + m_MarginHeight ) * m_Line - m_MarginHeight ) * 0.5f - container.height * 0.5f;
			}
		}
		else if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
		{
			m_StartPosition.x = ( ( m_ItemWidth + m_MarginWidth ) * m_Line - m_MarginWidth ) * -0.5f + m_ItemWidth * 0.5f;
			m_StartPosition.y = Mathf.RoundToInt( ScrollView.ScrollViewSize.y * 0.5f - m_ItemHeight * 0.5f );
		}
		else
		{
			m_StartPosition.x = Mathf.RoundToInt( ScrollView.ScrollViewSize.x * 0.5f - m_ItemWidth * 0.5f );
			m_StartPosition.y = ( ( m_ItemHeight + m_MarginHeight ) * m_Line - m_MarginHeight ) * 0.5f - m_ItemHeight * 0.5f;
		}
	}

	/// <summary>
	/// Skipped before Start unless forced. Otherwise it pushes the normalised view rect to the
	/// GUIClip and passes the view's offset from GUIManager.
	/// </summary>
	public void UpdateClipper( bool force = false )
	{
		if( !m_Started && !force )
		{
			return;
		}
		if( Clipper != null )
		{
			var position = ( ScrollView.transform.position - Singleton<GUIManager>.I.transform.position );
			Clipper.Rect = NormalizedScrollViewAreaRect();
			Clipper.UpdateCameraRect( position );
		}
	}

	private Rect ScrollViewAreaRect()
	{
		// Computed only when the cached width is below epsilon, as it is after Awake or a size
		// update.
		if( m_CachedScrollViewAreaRect.width < float.Epsilon )
		{
			Vector3 center = ScrollView.transform.position - Singleton<GUIManager>.I.transform.position;
			Vector3 size = Vector3.Scale( ScrollView.ScrollViewSize, ScrollView.transform.lossyScale );
			m_CachedScrollViewAreaRect = new Rect( center.x - size.x / 2, center.y - size.y / 2, size.x, size.y );
		}
		return m_CachedScrollViewAreaRect;
	}

	/// <summary>
	/// Covers the same area as ScrollViewAreaRect, but is recomputed on each call and normalised to
	/// the GUI camera view.
	/// </summary>
	private Rect NormalizedScrollViewAreaRect()
	{
		Vector3 center = ScrollView.transform.position - Singleton<GUIManager>.I.transform.position;
		Vector3 size = Vector3.Scale( ScrollView.ScrollViewSize, ScrollView.transform.lossyScale );
		return CalculateNormalizedRect( center, size );
	}

	/// <summary>
	/// Converts a centre and size into a rect whose corner is the centre minus half the size, in
	/// normalised units.
	/// </summary>
	private Rect CalculateNormalizedRect( Vector3 centerInWorld, Vector3 sizeInWorld )
	{
		Vector2 center = NormalizedPosition( centerInWorld );
		Vector2 size = NormalizedSize( sizeInWorld );
		float x = center.x;
		float y = center.y;
		float w = size.x;
		float h = size.y;
		return new Rect( x - w / 2, y - h / 2, w, h );
	}

	/// <summary>
	/// Visible area of the orthographic GUI camera in world units. Height is twice orthographicSize
	/// and width is height times aspect; for example, size 320 and aspect 1.5 give 960 by 640.
	/// </summary>
	private Vector2 ScreenSize()
	{
		Camera camera = GUIManager.I.GUICamera;
		float height = camera.orthographicSize * 2.0f;
		float width = height * camera.aspect;
		return new Vector2( width, height );
	}

	/// <summary>
	/// Divides by the view size and adds 0.5, so 0 maps to the middle. For example, x 480 in a view
	/// 960 wide gives 480/960 + 0.5 = 1.
	/// </summary>
	private Vector2 NormalizedPosition( Vector2 positionInWorld )
	{
		float width = ScreenSize().x;
		float height = ScreenSize().y;
		float normalizedX = positionInWorld.x / width + 0.5f;
		float normalizedY = positionInWorld.y / height + 0.5f;
		return new Vector2( normalizedX, normalizedY );
	}

	/// <summary>
	/// Sizes are only divided, with no 0.5 shift.
	/// </summary>
	private Vector2 NormalizedSize( Vector2 sizeInWorld )
	{
		float width = ScreenSize().x;
		float height = ScreenSize().y;
		float normalizedX = sizeInWorld.x / width;
		float normalizedY = sizeInWorld.y / height;
		return new Vector2( normalizedX, normalizedY );
	}


	/// <summary>
	/// アイテム数からスクロールビューのスクロール範囲を計算し直す
	/// </summary>
	/// <param name="ofsX">Ofs x.</param>
	/// <param name="ofsY">Ofs y.</param>
	public void UpdateScrollContentSize( float ofsX = 0, float ofsY = 0 )
	{
		// Returns early when m_Line is 0, since the line count below divides by it.
		if( m_Line == 0 )
		{
			return;
		}

		// Number of lines, rounded up: 7 items with m_Line 3 give 3 lines.
		int itemNum = m_Items.Count / m_Line;
		if( m_Items.Count % m_Line != 0 )
		{
			itemNum ++;
		}

		if( !itemSizeIsVariable )
		{
			if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
			{
				// Total length of all lines plus head and tail margins, minus the trailing gap.
				// For example, margins 20 + 20, item 100, margin 10 and 3 lines give 40 + 330 - 10
				// = 360.
				int scrollContentSize = m_HeadMargin + m_TailMargin + ( m_ItemHeight + m_MarginHeight ) * itemNum - m_MarginHeight;
				if( itemFitToScrollView )
				{
					// In fit mode the length is scaled by view width / (item width * m_Line).
					scrollContentSize = Mathf.RoundToInt( scrollContentSize * ScrollView.ScrollViewSize.x / ( m_ItemWidth * m_Line ) );
				}
				// The range is the part that exceeds the view height, clamped at 0: 360 in a view
				// 600 high gives 0 before ofsY and the fixed 60 are added. The x range keeps its
				// current value plus ofsX.
				scrollContentSize = Mathf.Max( Mathf.RoundToInt( scrollContentSize - ScrollView.ScrollViewSize.y ), 0 );
				ScrollView.ScrollContentSize = new Vector2( ScrollView.ScrollContentSize.x + ofsX, scrollContentSize + ofsY + 60 );
			}
			else
			{
				// The horizontal range adds the view width rather than subtracting it, and keeps
				// the current y range plus ofsY.
				int scrollContentSize = m_HeadMargin + m_TailMargin + ( m_ItemWidth + m_MarginWidth ) * itemNum - m_MarginWidth;
				if( itemFitToScrollView )
				{
					scrollContentSize = Mathf.RoundToInt( scrollContentSize * ScrollView.ScrollViewSize.y / ( m_ItemHeight * m_Line ) );
				}
				scrollContentSize = Mathf.Max( Mathf.RoundToInt( scrollContentSize + ScrollView.ScrollViewSize.x ), 0 );
				ScrollView.ScrollContentSize = new Vector2( scrollContentSize + ofsX, ScrollView.ScrollContentSize.y + ofsY );
			}
		}
		else
		{
			if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
			{
				// Variable sizes add each item's container height plus margin, then drop the last
				// margin. This path sums every item individually rather than counting lines.
				int scrollContentSize = m_HeadMargin + m_TailMargin;
				foreach( var item in Items )
				{
					var container = item.GetComponent<ListItemContainer>();
					scrollContentSize += container.height + m_MarginHeight;
				}
				scrollContentSize -= m_MarginHeight;
				scrollContentSize = Mathf.Max( Mathf.RoundToInt( scrollContentSize - ScrollView.ScrollViewSize.y ), 0 );
				ScrollView.ScrollContentSize = new Vector2( ScrollView.ScrollContentSize.x + ofsX, scrollContentSize + ofsY + 60 );
			}
			else
			{
				int scrollContentSize = m_HeadMargin + m_TailMargin;
				foreach( var item in Items )
				{
					var container = item.GetComponent<ListItemContainer>();
					scrollContentSize += container.width + m_MarginWidth;
				}
				scrollContentSize -= m_MarginWidth;
				scrollContentSize = Mathf.Max( Mathf.RoundToInt( scrollContentSize + ScrollView.ScrollViewSize.x ), 0 );
				ScrollView.ScrollContentSize = new Vector2( scrollContentSize + ofsX, ScrollView.ScrollContentSize.y + ofsY );
			}
		}
		// Refreshes the clip rect, which still only applies after Start.
		if( Clipper != null )
		{
			UpdateClipper();
		}
	}

	public void UpdateColliderSize()
	{
		if( !m_FitColliderToScrollView )
		{
			return;
		}

		// Requires a BoxCollider on this GameObject; only x and y follow the view size, and z is
		// kept.
		var collider = ( BoxCollider )this.collider;
		collider.size = new Vector3( ScrollView.ScrollViewSize.x, ScrollView.ScrollViewSize.y, collider.size.z );
	}

	/// <summary>
	/// m_Line grows while the view is wider than m_Line items plus their inner gaps, then steps
	/// back one. With width 800, item 200 and margin 10, the checks are 200, 410, 620 and 830,
	/// leaving 3. An exact fit is not counted, a view no wider than one item leaves 0, and a zero
	/// item size leaves m_Line unchanged.
	/// </summary>
	public void UpdateLineNum()
	{
		if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
		{
			if( m_ItemWidth == 0 )
			{
				return;
			}
			m_Line = 1;
			while( ScrollView.ScrollViewSize.x > ( m_ItemWidth + m_MarginWidth ) * m_Line - m_MarginWidth )
			{
				m_Line ++;
			}
			m_Line--;
		}
		else
		{
			if( m_ItemHeight == 0 )
			{
				return;
			}
			m_Line = 1;
			while( ScrollView.ScrollViewSize.y > ( m_ItemHeight + m_MarginHeight ) * m_Line - m_MarginHeight )
			{
				m_Line ++;
			}
			m_Line--;
		}
	}


	/// <summary>
	/// Applies the fit scale to every non-null item. The factor does not depend on the item, so all
	/// items share it.
	/// </summary>
	private void RescaleItems()
	{
		foreach( GameObject item in m_Items )
		{
			if( item == null )
			{
				continue;
			}

			Vector3 scale = Vector3.one;
			if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
			{
				scale *= Mathf.Min( ScrollView.ScrollViewSize.x / ( m_ItemWidth * m_Line ), 1f );
			}
			else
			{
				scale *= Mathf.Min( ScrollView.ScrollViewSize.y / ( m_ItemHeight * m_Line ), 1f );
			}
			item.transform.localScale = scale;
		}
	}

	/// <summary>
	/// With a listItemCreator, only the creator's reposition runs; content size and clipper are not
	/// touched here.
	/// </summary>
	public void RepositionItems( Transform easeTarget = null )
	{
		if( listItemCreator != null )
		{
			listItemCreator.RepositionItems();
			return;
		}
		if( itemFitToScrollView )
		{
			RescaleItems();
		}

		// The start position is refreshed first because the line count or the first item may have
		// changed.
		UpdateStartPosition();

		// Null entries are skipped without using up a slot, so later items close the gap.
		int itemNumber = 0;
		foreach( GameObject item in m_Items )
		{
			if( item == null )
			{
				continue;
			}

			Vector3 position = CalculateItemPosition( itemNumber );
			// Only the given item slides to its new slot over 0.25 s; the rest move immediately.
			if( easeTarget != null && easeTarget.Equals( item.transform ) )
			{
				iTween.MoveTo(
					item.gameObject,
					iTween.Hash(
						"position",			position,
						"islocal",			true,
						"time",				0.25f,
						"easetype",			iTween.EaseType.easeInOutQuart
					) );
			}
			else
			{
				item.transform.localPosition = position;
			}
			++itemNumber;
		}

		UpdateScrollContentSize( 0, 0 );
		UpdateClipper();
	}

	public void AddItem( GameObject item, bool updateContentSize = false, bool clearItemLocalTransform = false )
	{
		// The slot is computed before the item joins m_Items, so GetNextItemPosition points at the
		// new index.
		Vector3 position = GetNextItemPosition();
		ScrollView.Add( item );
		m_Items.Add( item );
		// Variable layout recomputes after adding, with forceCulculate, because summing earlier
		// sizes needs the item in the list. The first item also sets the start position.
		if( itemSizeIsVariable )
		{
			if( Items.Count == 1 )
			{
				UpdateStartPosition();
			}
			position = GetItemPosition( Items.Count - 1, true );
		}
		item.transform.localPosition = position;

		if( clearItemLocalTransform )
		{
			item.transform.localScale = Vector3.one;
		}
		else
		{
			// Dividing by the parent's lossyScale makes the item's world scale, ignoring rotation,
			// equal to the local scale it had on entry. The parent's scale must have no zero
			// component.
			item.transform.localScale = new Vector3(
				item.transform.localScale.x / item.transform.parent.lossyScale.x,
				item.transform.localScale.y / item.transform.parent.lossyScale.y,
				item.transform.localScale.z / item.transform.parent.lossyScale.z );
		}

		// Fit mode overrides whichever scale was set above.
		if( itemFitToScrollView )
		{
			Vector3 scale = Vector3.one;
			if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
			{
				scale *= Mathf.Min( ScrollView.ScrollViewSize.x / ( m_ItemWidth * m_Line ), 1f );
			}
			else
			{
				scale *= Mathf.Min( ScrollView.ScrollViewSize.y / ( m_ItemHeight * m_Line ), 1f );
			}
			item.transform.localScale = scale;
		}

		// SetLayer is only called when the layers differ.
		if( item.layer != gameObject.layer )
		{
			item.SetLayer( gameObject.layer );
		}

		// Pass false when adding many items and call UpdateScrollContentSize once at the end.
		if( updateContentSize )
		{
			UpdateScrollContentSize( 0, 0 );
		}
	}

	/// <summary>
	/// Works like AddItem, except the item starts distance units along +x from its slot and is
	/// tweened into place over 0.2 s after the delay. No parent-scale correction is applied, and
	/// fit scaling only runs for fixed sizes.
	/// </summary>
	public void AddItemAnimated( GameObject item, float delay, float distance, bool updateContentSize = false )
	{
		Vector3 position = GetNextItemPosition();
		ScrollView.Add( item );
		m_Items.Add( item );
		if( itemSizeIsVariable )
		{
			if( Items.Count == 1 )
			{
				UpdateStartPosition();
			}
			position = GetItemPosition( Items.Count - 1, true );
		}
		else
		{
			if( itemFitToScrollView )
			{
				Vector3 scale = Vector3.one;
				if( ScrollView.direction == EX2D_ScrollView_Direction.Vertical )
				{
					scale *= Mathf.Min( ScrollView.ScrollViewSize.x / ( m_ItemWidth * m_Line ), 1f );
				}
				else
				{
					scale *= Mathf.Min( ScrollView.ScrollViewSize.y / ( m_ItemHeight * m_Line ), 1f );
				}
				item.transform.localScale = scale;
			}
		}

		Vector3 start = position + Vector3.right * distance;
		item.transform.localPosition = start;

		// ValueTo drives the position through onupdate, so the closure writes each interpolated
		// value to the captured item.
		iTween.ValueTo( item,
			iTween.Hash(
				"from", start,
				"to", position,
				"delay", delay,
				"time", 0.2f,
				"onupdate", (Action<Vector3>)(p => { item.transform.localPosition = p; })
			) );

		if( item.layer != gameObject.layer )
		{
			item.SetLayer( gameObject.layer );
		}

		if( updateContentSize )
		{
			UpdateScrollContentSize( 0, 0 );
		}
	}

	/// <summary>
	/// Removes the item from whichever list holds it, and repositions even if it was in neither
	/// list.
	/// </summary>
	public void RemoveItem( GameObject item, bool destroy = true )
	{
		if( m_Items.Contains( item ) )
		{
			m_Items.Remove( item );
		}
		if( m_ExcludedItems.Contains( item ) )
		{
			m_ExcludedItems.Remove( item );
		}

		if( destroy )
		{
			GameObject.Destroy( item );
		}

		RepositionItems();
	}

	/// <summary>
	/// Active items are searched first, then excluded ones. Only the first match is removed; with
	/// no match, nothing is destroyed or repositioned.
	/// </summary>
	public void RemoveItem( Predicate<GameObject> match, bool destroy = true )
	{
		GameObject item = m_Items.Find( match );
		if( item != null )
		{
			m_Items.Remove( item );
		}
		else
		{
			item = m_ExcludedItems.Find( match );
			if( item != null )
			{
				m_ExcludedItems.Remove( item );
			}
			else
			{
				return;
			}
		}

		if( destroy )
		{
			GameObject.Destroy( item );
		}

		RepositionItems();
	}

	/// <summary>
	/// アイテムをクリアする
	/// destroyObjectがfalseの場合はインスタンスを破棄せずに
	/// 非アクティブにして除外アイテムをアイテムリストに戻す
	/// </summary>
	/// <param name="destroyObject">If set to <c>true</c> destroy object.</param>
	/// <param name="positionReset">If set to <c>true</c> position reset.</param>
	public void Clear( bool destroyObject = true, bool positionReset = false )
	{
		if( destroyObject )
		{
			// Destroying mode empties both lists.
			foreach( GameObject item in m_Items )
			{
				GameObject.Destroy( item );
			}
			foreach( GameObject item in m_ExcludedItems )
			{
				GameObject.Destroy( item );
			}
			m_Items.Clear();
			m_ExcludedItems.Clear();
		}
		else
		{
			// Keeping mode hides every instance and gathers them all into m_Items for reuse;
			// positions are not recomputed here.
			foreach( GameObject item in m_Items )
			{
				item.SetActive( false );
			}
			foreach( GameObject item in m_ExcludedItems )
			{
				item.SetActive( false );
			}
			m_Items.AddRange( m_ExcludedItems );
			m_ExcludedItems.Clear();
		}


		if( positionReset )
		{
			ScrollView.ResetScrollPos();
		}
	}

	public void UpdateListItems( Action<GameObject> update )
	{
		// Visits active items first, then excluded ones; the callback must not add to or remove
		// from these lists while they are enumerated.
		foreach( var item in m_Items )
		{
			update( item );
		}
		foreach( var item in m_ExcludedItems )
		{
			update( item );
		}
	}


	public void SetLineNum( int line )
	{
		// Repositions immediately, so line must be positive unless listItemCreator handles the
		// layout.
		m_Line = line;
		RepositionItems();
	}


	public void Sort( Comparison<GameObject> comparison )
	{
		// List.Sort is not stable, so equal items may change order; OrderBy keeps their order.
		m_Items.Sort( comparison );
		RepositionItems();
	}


	public void Sort<T>( Comparison<T> comparison, Func<GameObject, T> converter )
	{
		// Calls converter twice per comparison, so it runs many times in one sort.
		Sort( ( a, b ) => comparison( converter( a ), converter( b ) ) );
	}


	public void Filter( Predicate<GameObject> predicate )
	{
		// 除外されていたものも含めてもう一度検索する
		m_Items.AddRange( m_ExcludedItems );
		m_ExcludedItems.Clear();

		// Failing items are collected during the loop and removed from m_Items afterwards, since
		// the list cannot change while it is enumerated.
		foreach( var item in m_Items )
		{
			if( !predicate( item ) )
			{
				m_ExcludedItems.Add( item );
				item.SetActive( false );
			}
			else
			{
				item.SetActive( true );
			}
		}

		foreach( var item in m_ExcludedItems )
		{
			m_Items.Remove( item );
		}

		RepositionItems();
	}


	public void Filter<T>( Predicate<T> predicate, Func<GameObject, T> converter )
	{
		Filter( obj => predicate( converter( obj ) ) );
	}


	public void OrderBy<TKey>( Func<GameObject, TKey> keySelector )
	{
		// Assigns a new list, so references taken earlier from Items keep the old order.
		m_Items = m_Items.OrderBy( keySelector ).ToList();
		RepositionItems();
	}


	public void OrderByDescending<TKey>( Func<GameObject, TKey> keySelector )
	{
		m_Items = m_Items.OrderByDescending( keySelector ).ToList();
		RepositionItems();
	}


	/// <summary>
	/// Slides in at most the first 40 items from 1000 units along +x. Each item starts 0.05 s after
	/// the previous one, the first after 0.1 s, so item 10 starts at 0.6 s. Positions are captured
	/// at call time, so items should already be laid out.
	/// </summary>
	public void AnimateSlideIn()
	{
		for( int i = 0; i < Mathf.Min( m_Items.Count, 40 ); i++ )
		{
			Transform itemTransform = m_Items[ i ].transform;
			Vector3 position = m_Items[ i ].transform.localPosition;

			// Set immediately so each item is out of place while its delayed tween waits.
			m_Items[ i ].transform.localPosition = ( position + Vector3.right * 1000.0f );

			iTween.ValueTo( m_Items[ i ],
				iTween.Hash(
					"from",			Vector3.right * 1000f,
					"to",			Vector3.zero,
					"delay",		0.1f + 0.05f * i,
					"easetype",		iTween.EaseType.linear,
					"onupdate",		(Action<Vector3>)( p => { itemTransform.localPosition = p + position; } )
				) );
		}
	}

	public void SetButtonsSoundEnable( bool enable )
	{
		// Includes inactive buttons; with a listItemCreator, its culling candidates are updated
		// instead of Items.
		Action<GameObject> set = e =>
		{
			EX2D_Button[] buttons = e.GetComponentsInChildren<EX2D_Button>(true);
			foreach( var button in buttons )
			{
				button.EnableSound = enable;
			}
		};
		if( listItemCreator != null )
		{
			listItemCreator.ForAllCullingCandidate( set );
		}
		else
		{
			Items.ForEach( set );
		}
	}

	/// <summary>
	/// Copies the layout values and recomputes the start position; items keep their positions until
	/// RepositionItems runs.
	/// </summary>
	public void SetParam( EX2D_ScrollView_Parameter param )
	{
		m_ItemWidth		= param.m_ItemWidth;
		m_ItemHeight	= param.m_ItemHeight;
		m_MarginWidth	= param.m_MarginWidth;
		m_MarginHeight	= param.m_MarginHeight;
		m_HeadMargin	= param.m_HeadMargin;
		m_TailMargin	= param.m_TailMargin;
		m_Line			= param.m_Line;
		m_ScrollItemOffset	= param.m_ScrollItemOffset;

		UpdateStartPosition();
	}

	public EX2D_ScrollView_Parameter GetParam()
	{
		// The last three constructor arguments are passed as 0.
		return new EX2D_ScrollView_Parameter(
			m_ItemWidth, m_ItemHeight, m_MarginWidth, m_MarginHeight,
			m_HeadMargin, m_TailMargin, m_Line,
			0f, 0f, 0f );
	}



	/// <summary>
	/// Draws the view bounds in cyan and one box per item in the scene view.
	/// </summary>
	void OnDrawGizmos()
	{
		Vector3 center = ScrollView.transform.position;
		Vector3 size = Vector3.Scale( ScrollView.ScrollViewSize, ScrollView.transform.lossyScale );
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube( center, size );

		for( int i = 0; i < Items.Count; i++ )
		{
			// Unlike GetItemRect, this stays in world space without subtracting GUIManager's
			// position.
			Vector3 itemCenter = GetItemPosition( i, false ) + m_ScrollView.LocatorTransform.localPosition + transform.position;
			Vector3 itemSize = GetItemSize( i );
			Gizmos.DrawWireCube( itemCenter, itemSize );
		}

		// The remaining steps only run outside play mode.
		if( Application.isPlaying )
		{
			return;
		}
		// Fills zero fields from the hidden serialized values and ensures m_Line is at least 1.
		if( m_ItemHeight == 0 )
		{
			m_ItemHeight = m_ItemSize;
		}
		if( m_MarginHeight == 0 )
		{
			m_MarginHeight = m_Margin;
		}
		if( m_HeadMargin == 0 )
		{
			m_HeadMargin = m_EndMargin;
		}
		if( m_TailMargin == 0 )
		{
			m_TailMargin = m_EndMargin;
		}
		if( m_Line == 0 )
		{
			m_Line = 1;
		}
	}
}
