using System;
using System.Collections.Generic;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.NodeControls;

/// <summary>
/// Предоставляет механизм получения координат узлов 
/// </summary>
/// <remarks>
/// Поскольку вычисления, необходимые для получения координат узла связаны с перебором и измерением
/// часто используемых узлов (например, видимых), то этот класс создается для единоразового перебора и сохранения вычислений.
/// Основной класс - <see cref="QuataVik.FlexibleTreeView.FlexibleTreeView"/>).
/// </remarks>
internal class RowBoundsCache : INodeMetrics
{
	private readonly QuataVik.FlexibleTreeView.FlexibleTreeView mTreeView;

	// Сохраненные координаты узлов
	private ObjectBounds[] mBounds;

	#region _StartRowIndex -----------------------------------------------------------------------

	// Номер первой строки в необрезанном списке, для которой существует диапазон _Bounds
	private int mStartRow;
	// Номер последней строки
	private int mEndRow;
	// Номер первой строки, координаты которой еще не вычислены
	private int mNextRow;

	/// <summary>
	/// Heights of rows outside mStartRow..mEndRow, keyed by row. These rows get only a height,
	/// never a position.
	/// </summary>
	private readonly Dictionary<int, int> mHeightCache = new Dictionary<int, int>(1000);

	#endregion

	#region _Cache ---------------------------------------------------------------------

	/// <summary>
	/// Set by Clear; the dictionary is emptied lazily in the next PrepareCache.
	/// </summary>
	private bool mResetHeightCache = true;

	/// <summary>
	/// Set by Clear and SetNodeIndent; mBounds is resized in the next PrepareCache.
	/// </summary>
	private bool mReallocate = true;

	private void PrepareCache()
	{
		if (mReallocate)
		{
			// Если диапазон увеличится, то заново перевыделяется память.
			int capacity = ((mEndRow - mStartRow + 1) / 100 + 1) * 100;
			// Capacity is the row count rounded up past the next multiple of 100: rows 0..149 give
			// 150 → 200, and rows 0..99 give 100 → 200. The array only grows, and old entries are
			// copied, but mNextRow decides which entries are still valid.
			if ((mBounds == null) || (mBounds.Length < capacity))
			{
				ObjectBounds[] newBounds = new ObjectBounds[capacity];
				mBounds?.CopyTo(newBounds, 0);
				mBounds = newBounds;
			}
			mReallocate = false;
		}

		if (mResetHeightCache)
		{
			mHeightCache.Clear();
			mResetHeightCache = false;
		}
	}
	#endregion

	public RowBoundsCache(QuataVik.FlexibleTreeView.FlexibleTreeView treeView)
	{
		mTreeView = treeView ?? throw new ArgumentNullException("fth");

		Clear();
	}

	#region Properties -----------------------------------------------------------------------

	protected QuataVik.FlexibleTreeView.FlexibleTreeView GetTreeView()
	{
		return mTreeView;
	}
	#endregion


	/// <summary>
	/// Controls sharing a BodyBounds.Y form one line, and each line adds its tallest control. E.g.
	/// heights 16 and 20 at Y=0 plus 18 at Y=20 give 20 + 18 = 38. Controls of one line are
	/// expected to come one after another; no controls gives 0.
	/// </summary>
	private static int MeasureContentHeight(QuataVik.FlexibleTreeView.FlexibleTreeView treeView, Node node)
	{
		int totalHeight = 0;
		int lineHeight = 0;
		int lineTop = 0;
		foreach (NodeControlData controlData in treeView.Selector(node, ControlPartFilter.Foreground))
		{
			if (lineTop != controlData.BodyBounds.Y)
			{
				lineTop = controlData.BodyBounds.Y;
				totalHeight += lineHeight;
				lineHeight = 0;
			}

			if (controlData.BodyBounds.Height > lineHeight)
			{
				lineHeight = controlData.BodyBounds.Height;
			}
		}

		return totalHeight + lineHeight;
	}

	/// <summary>
	/// Получение описания областей тела заданной строки.
	/// </summary>
	public ObjectBounds GetObjectBounds(Node node)
	{
		return GetObjectBounds(node, node.Row);
	}

	/// <summary>
	/// Получение описания областей тела данных и их координат.
	/// </summary>
	/// <param name="node"></param>
	/// <param name="row"></param>
	public virtual ObjectBounds GetObjectBounds(Node node, int row)
	{
		if (row == -1)
		{
			throw new ArgumentOutOfRangeException("из вершины дерева CrazyOwnerDrawNode.FirstNode", "row == -1");
		}

		GetTreeView().EnsureLastVisibleRow();

		// PrepareCache must run before mBounds is indexed, since after Clear or SetNodeIndent the
		// array may be missing or too short.
		PrepareCache();

		if (row >= mStartRow && row <= mEndRow)
		{
			if (!FillBounds(node, row))
			{
				return ObjectBounds.Empty;
			}
			return mBounds[row - mStartRow];
		}


		// Rows outside the range get a height that includes their extra bottom areas, cached per
		// row; StartPos -1 marks the position as unknown.
		if (!mHeightCache.ContainsKey(row))
		{
			if (node == null)
			{
				node = GetTreeView().GetNodeByRow(row);
				if (node == null)
				{
					return ObjectBounds.Empty;
				}
			}

			int height = CalculateNodeHeight(node, row, out Dictionary<Node, int> extraBottomBounds);
			if (extraBottomBounds != null)
			{
				foreach (KeyValuePair<Node, int> extraBound in extraBottomBounds)
				{
					height += extraBound.Value;
				}
			}
			mHeightCache[row] = height;
		}
		return new ObjectBounds(-1, mHeightCache[row]);
	}

	/// <summary>
	/// Метод, который сохраняет координаты для всех строк до указанной
	/// </summary>
	/// <param name="node">Узел, который соответствует запрашиваемой строке</param>
	/// <param name="row">Строка, для которой вычисляются координаты.</param>
	private bool FillBounds(Node node, int row)
	{
		// Rows are filled strictly in order from mNextRow, because each StartPos continues from
		// the previous row's RealEndPos. Rows below mNextRow are already valid.
		if (mNextRow > row)
		{
			return true;
		}

		int row2;

		// Without a node the walk also computes row itself (row2 = row + 1). With a node the walk
		// stops before row, and the given node fills it.
		if (node == null)
		{
			row2 = row + 1;
		}
		else
		{
			row2 = row;
		}


		Node currentNode = null;

		if (mNextRow < row2)
		{
			currentNode = GetTreeView().GetNodeByRow(mNextRow);
		}

		// Positions are relative to mStartRow, which starts at 0.
		int startPos = (mNextRow > mStartRow) ? mBounds[mNextRow - mStartRow - 1].RealEndPos : 0;

		int height;
		Dictionary<Node, int> extraBottomBounds;

		while (mNextRow < row2)
		{
			if (currentNode == null)
			{
				// The walk ran out of nodes. Rows filled so far stay cached, and mNextRow keeps
				// that progress.
				return false;
			}

			height = CalculateNodeHeight(currentNode, mNextRow, out extraBottomBounds);

			ObjectBounds bounds = new ObjectBounds(startPos, height, extraBottomBounds);
			mBounds[mNextRow - mStartRow] = bounds;
			startPos += height + bounds.ExtraBottomAreasSize;
			mNextRow++;
			if (mNextRow < row2)
			{
				currentNode = currentNode.NextExpandedNode;
			}
		}

		if (node != null)
		{
			height = CalculateNodeHeight(node, row, out extraBottomBounds);
			// Here mNextRow equals row, because the walk stopped at row2 == row.
			mBounds[mNextRow - mStartRow] = new ObjectBounds(startPos, height, extraBottomBounds);
			mNextRow++;
		}

		return true;
	}
	/// <summary>
	/// Вычисления высоты узла с учетом его вложенных компонентов
	/// </summary>
	/// <param name="node"></param>
	/// <param name="row"></param>
	/// <param name="extraBottomBoundsSummary"></param>
	/// <returns></returns>
	protected virtual int CalculateNodeHeight(Node node, int row, out Dictionary<Node, int> extraBottomBoundsSummary)
	{
		ArgumentChecks.RequireNotNull(node, "ошибка в коде");

		if (!GetTreeView().HasNodeControls())
		{
			// Without node controls every row has height 0 and no extra areas.
			extraBottomBoundsSummary = null;
			return 0;
		}

		// Summary offsets are taken before the fixed-height check, so fixed-height nodes still
		// report them.
		extraBottomBoundsSummary = GetTreeView().GetExpandedSummaryOffsets(node);

		// 1) Узел - специальный
		if (node.Height != -1)
		{
			// A Height other than -1 is used as is, without ClampHeight.
			return node.Height;
		}

		// 2) Узел - обыкновенный, высота определяется его содержимым.
		int height = MeasureContentHeight(GetTreeView(), node);

		height = node.ClampHeight(height);

		return height;
	}
	/// <summary>
	/// Получить строку, которая отображается в верху прокручиваемых данных
	/// </summary>
	public int GetNodeHeight(int top)
	{
		return GetNodeHeight(top, false);
	}


	/// <summary>
	/// Получить строку, которая отображена по указанной координате внутри прокручиваемых данных
	/// </summary>
	public virtual int GetNodeHeight(int top, bool useRealHeight)
	{
		// Returns the row index whose band contains top, scanning from mStartRow and filling
		// bounds on the way. Returns -1 if top is above the first row, past mEndRow, or a row has
		// no node. useRealHeight compares against RealEndPos instead of EndPos.
		int row = mStartRow;
		ObjectBounds bounds = GetObjectBounds(null, row);

		if (!bounds.IsEmpty)
		{
			if (top >= bounds.StartPos)
			{
				if (top < (useRealHeight ? bounds.RealEndPos : bounds.EndPos))
				{
					return row;
				}

				// Rows are contiguous, so later rows only need the end check.
				row++;

				for (; row <= mEndRow; row++)
				{
					bounds = GetObjectBounds(null, row);

					if (bounds.IsEmpty)
					{
						break;
					}

					if (top < (useRealHeight ? bounds.RealEndPos : bounds.EndPos))
					{
						return row;
					}
				}
			}
		}

		return -1;
	}


	/// <summary>
	/// Сброс всех сохраненных координат
	/// </summary>
	public void Clear()
	{
		// The array is kept. Resetting mNextRow marks every entry for recomputation, and the
		// height dictionary is cleared in the next PrepareCache.
		mReallocate = true;
		mResetHeightCache = true;

		mNextRow = mStartRow;
	}


	/// <summary>
	/// Сброс координат указанной строки
	/// </summary>
	public void ScrollToNode(int index)
	{
		if (index < 0)
		{
			return;
		}

		if (index >= mStartRow && index <= mEndRow)
		{
			// Перерасчитать координаты указанной строки и всех следующих
			if (index < mNextRow)
			{
				// Later rows start where this one ends, so all of them are recomputed.
				mNextRow = index;
			}
		}
		else
		{
			// While a full reset is pending, the whole dictionary will be cleared anyway.
			if (!mResetHeightCache)
			{
				// Значения еще не сброшены
				if (mHeightCache.ContainsKey(index))
				{
					mHeightCache.Remove(index);
				}
			}
		}
	}


	/// <summary>
	/// Определение диапазона для которого производятся вычисления
	/// </summary>
	public virtual void SetNodeIndent(int invalidHeightStartIndex, int invalidHeightEndIndex)
	{
		// Only a changed range resets anything. An end below start is raised to start, and
		// mNextRow restarts when it lies before the new start or the range is a single row.
		if ((invalidHeightStartIndex != mStartRow) || (invalidHeightEndIndex != mEndRow))
		{
			mStartRow = invalidHeightStartIndex;
			mEndRow = invalidHeightEndIndex;
			if (mEndRow < mStartRow)
			{
				mEndRow = mStartRow;
			}

			if ((mNextRow < mStartRow) || (mEndRow <= mStartRow))
			{
				mNextRow = mStartRow;
			}
			mReallocate = true;
		}
	}
}
