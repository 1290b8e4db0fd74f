#region Using directives

using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

using QuataVik.FlexibleTreeView.Nodes;

#endregion

namespace QuataVik.FlexibleTreeView.Drawing
{
    /// <summary>
    /// This is a value type, but the ExtraBottomAreas dictionary is a reference. Copies of an
    /// instance share one dictionary.
    /// </summary>
    public struct ObjectBounds
    {
		#region Constructors

		/// <summary>
		/// Calling this() zeroes every field before the property setters run, as a struct
		/// constructor requires.
		/// </summary>
		public ObjectBounds (int startPos, int size) : this ()
		{
			StartPos = startPos;
			Size = size;

			_ExtraBottomAreas = null;
		}

		public ObjectBounds (int startPos, int size, Dictionary < Node, int > extraBottomAreas) : this ()
		{
			StartPos = startPos;
			Size = size;

			_ExtraBottomAreas = extraBottomAreas;
		}
		#endregion
		#region Fields

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private static readonly ObjectBounds _Empty = new ObjectBounds (0, 0);
		#endregion
		#region Properties

		public static ObjectBounds Empty => _Empty;

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private int _StartPos;
		public int StartPos
		{
			get => _StartPos;
			set => _StartPos = value;
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private int _Size;
		public int Size
		{
			get => _Size;
			set => _Size = value;
		}

		/// <summary>
		/// Size plus all extra bottom areas. Size 20 with extras of 5 and 3 gives 28.
		/// </summary>
		public int RealSize => Size + ExtraBottomAreasSize;

		public int EndPos
		{
			get => StartPos + Size;
			// StartPos stays fixed and Size absorbs the change. With StartPos 10, setting EndPos
			// to 30 gives Size 20.
			set => Size = value - StartPos;
		}

		public int RealEndPos => StartPos + Size + ExtraBottomAreasSize;

		#endregion
		#region ExtraBottomAreas

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private Dictionary < Node, int > _ExtraBottomAreas;

		public Dictionary < Node, int > ExtraBottomAreas
		{
			get => _ExtraBottomAreas;
			set
			{
				if (_ExtraBottomAreas != value)
				{
					_ExtraBottomAreas = value;
				}
			}
		}

		/// <summary>
		/// A null dictionary and an empty one both count as having no extra areas.
		/// </summary>
		public bool HasExtraAreas => (_ExtraBottomAreas != null) ? _ExtraBottomAreas.Count > 0 : false;

		public int ExtraBottomAreasSize
		{
			get
			{
				// Returns 0 without enumerating, so a null dictionary is never touched.
				if (!HasExtraAreas)
					return 0;

				int ExtraBottomAreasSize = 0;
				foreach (KeyValuePair < Node, int > ExtraArea in ExtraBottomAreas)
					ExtraBottomAreasSize += ExtraArea.Value;

				return ExtraBottomAreasSize;
			}
		}

		#endregion

		/// <summary>
		/// Extra areas are ignored, and a negative Size also counts as empty.
		/// </summary>
		public bool IsEmpty => Size <= 0;

        /// <summary>
        /// Only the chosen axis is filled in. The other coordinate and extent are 0.
        /// </summary>
        public Rectangle ToRectangle (bool isVertical)
            => isVertical ? new Rectangle (0, StartPos, 0, Size) : new Rectangle (StartPos, 0, Size, 0);

		/// <summary>
		/// Checks whether a specified position resides in this Bounds instance.
		/// </summary>
		/// <param name="pos">The position to check.</param>
		/// <returns>
		/// True if the bounds contain the position, false otherwise.
		/// </returns>
		public bool Contains (int pos)
		{
			// The range is half-open, [StartPos, EndPos), and excludes extra bottom areas. With
			// StartPos 10 and Size 5, 14 is inside and 15 is not.
			if (pos >= StartPos)
				if (pos < EndPos)
					return true;

			return false;
		}

		/// <summary>
		/// Checks whether two ObjectBounds refers, more or less, to the same object.
		/// </summary>
		/// <param name="bounds">The ObjectBounds to compare with.</param>
		/// <returns>
        /// True if this ObjectBounds and the specified ObjectBounds have equal StartPos and RealSize, false otherwise.
		/// </returns>
		public bool Equals (ObjectBounds bounds)
		{
			// This compares RealSize, not Size. Size 28 with no extras equals Size 20 with extras
			// of 8 at the same StartPos.
			if (bounds.StartPos == StartPos)
				if (bounds.RealSize == RealSize)
					return true;

			return false;
		}
	}
}
