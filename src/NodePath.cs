using System;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents a collection of <see cref="Node"/> objects. This class cannot be inherited.
    /// </summary>
    public sealed class NodePath
    {
        #region Constructors (2)
        //
        // Constructors
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="NodePath"/> class.
        /// </summary>
        public NodePath()
        {
            // A zero-length array gives Length 0, so FirstNode returns null and the indexer throws
            // for any index.
            mFullPath = new Node[0];
            UpdateLength();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodePath"/> class.
        /// </summary>
        /// <param name="pNode">The node to create a path.</param>
        public NodePath(Node pNode)
        {
            // The path needs Level plus one slots. For example, Level 2 gives slots 0 to 2.
            int ltLength = pNode.Level;

            mFullPath = new Node[ltLength + 1];

            Node ltNode = pNode;
            // The array is filled from the end while walking up the parents, so index 0 holds the
            // root and the last index holds pNode. This relies on Level matching the number of
            // ancestors.
            while (ltNode != null)
            {
                FullPath[ltLength] = ltNode;
                ltNode = ltNode.Parent;
                ltLength--;
            }

            UpdateLength();
        }
        #endregion //Constructors

        #region Fields (2)
        //
        // Fields
        //

        private Node[] mFullPath;

        /// <summary>
        /// Represents the empty node path.
        /// </summary>
        public static readonly NodePath Empty = new NodePath();

        #endregion //Fields

        #region Properties (3)
        //
        // Properties
        //

        /// <summary>
        /// Gets the all nodes in the path .
        /// </summary>
        /// <value>The full path array.</value>
        public Node[] FullPath
        {
            // The array is not trimmed by RemoveLast, so it can hold more entries than Length.
            // Only the first Length entries belong to the path.
            get { return mFullPath; }
        }

        /// <summary>
        /// Gets the count of nodes in the path.
        /// </summary>
        /// <value>The node path length.</value>
        public int Length { get; private set; }

        /// <summary>
        /// Gets the first node in the nodes collection. 
        /// </summary>
        /// <value>The first node or <c>Null</c> if the nodes collection is empty.</value>
        /// <remarks>The first node always has <c>Level = 0</c>.</remarks>
        public Node FirstNode
        {
            get
            {
                if (Length > 0)
                {
                    return FullPath[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the node with the specified index.
        /// </summary>
        public Node this[int pIndex]
        {
            get
            {
                // Bounds are checked against Length rather than the array size, so removed entries
                // cannot be reached through the indexer.
                if (pIndex < 0 || pIndex >= Length)
                {
                    throw new ArgumentOutOfRangeException(StringTable.GetString(-1943157982));
                }

                return FullPath[pIndex];
            }
        }
        #endregion //Properties

        #region Methods (5)
        //
        // Methods
        //

        private void UpdateLength()
        {
            Length = FullPath.Length;
        }

        /// <summary>
        /// Determines whether the path is empty.
        /// </summary>
        public bool IsEmpty()
        {
            return Length == 0;
        }

        /// <summary>
        /// Removes the last node in the path.
        /// </summary>
        public void RemoveLast()
        {
            // Only Length shrinks. The array and its entries stay as they are.
            if (Length >= 1)
            {
                Length--;
            }
        }

        /// <summary>
        /// Returns a string that represents the current <see cref="NodePath"/>.
        /// </summary>
        /// <returns>A string that represents the current NodePath.</returns>
        public override string ToString()
        {
            if (Length > 0)
            {
                System.Text.StringBuilder ltPath = new System.Text.StringBuilder();
                // The separator comes from the first node's tree view. If that is null, the result
                // is empty even when the path has nodes.
                FlexibleTreeView ltView = FullPath[0].TreeView;

                if (ltView != null)
                {
                    for (int i = 0; i < Length; i++)
                    {
                        // The separator goes only between names, never before the first or after
                        // the last.
                        if (ltPath.Length > 0)
                        {
                            ltPath.Append(ltView.PathSeparator);
                        }

                        ltPath.Append(FullPath[i].ToString());
                    }
                }

                return ltPath.ToString();
            }
            return string.Empty;
        }
        #endregion //Methods
    }
}
