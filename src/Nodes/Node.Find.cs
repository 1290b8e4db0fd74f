using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Collections;

namespace QuataVik.FlexibleTreeView.Nodes
{
    /// <summary>
    /// Represents the basic Node object of a FlexibleTree
    /// </summary>
    public partial class Node : IComparable<Node>, ICloneable
    {
        /// <summary>
        /// Gets the first child node of the given type whose text equals the given text,
        /// searching all levels unless only direct children are requested
        /// </summary>
        public T FindChildNodeByText<T>(string text, bool directChildrenOnly) where T : Node
        {
            // Returning inside the loop stops the lazy search at the first match. The result is
            // null when nothing matches.
            foreach (T node in FindNodesByText<T>(this, text, directChildrenOnly))
            {
                return node;
            }
            return null;
        }

        /// <summary>
        /// Gets the child nodes of the given type whose text equals the given text,
        /// searching all levels unless only direct children are requested
        /// </summary>
        public IEnumerable<T> FindChildNodesByText<T>(string text, bool directChildrenOnly) where T : Node
        {
            // This is lazy: the tree is walked only when the result is enumerated.
            return FindNodesByText<T>(this, text, directChildrenOnly);
        }

        /// <summary>
        /// Gets the child nodes of the given type whose tag equals the given tag,
        /// searching all levels unless only direct children are requested
        /// </summary>
        public IEnumerable<T> FindChildNodesByTag<T>(object tag, bool directChildrenOnly) where T : Node
        {
            return FindNodesByTag<T>(this, tag, directChildrenOnly);
        }

        /// <summary>
        /// Yields the child nodes of the given type whose tag equals the given tag,
        /// descending into all levels unless only direct children are requested
        /// </summary>
        private static IEnumerable<T> FindNodesByTag<T>(Node parent, object tag, bool directChildrenOnly) where T : Node
        {
            // Walks depth-first in pre-order, so a child is yielded before its own descendants.
            foreach (Node child in parent.Nodes)
            {
                T match = child as T;
                // Nodes without a tag never match, even when the tag searched for is null.
                if (match != null && match.Tag != null && match.Tag.Equals(tag))
                {
                    yield return match;
                }
                if (!directChildrenOnly)
                {
                    // Each level adds a nested iterator, so every item yielded from depth d passes
                    // through d enumerators.
                    foreach (T descendant in FindNodesByTag<T>(child, tag, false))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the child nodes of the given type whose text equals the given text,
        /// descending into all levels unless only direct children are requested
        /// </summary>
        private static IEnumerable<T> FindNodesByText<T>(Node parent, string text, bool directChildrenOnly) where T : Node
        {
            foreach (Node child in parent.Nodes)
            {
                T match = child as T;
                // String == is ordinal and case-sensitive. A null text matches nodes whose Text is
                // null.
                if (match != null && match.Text == text)
                {
                    yield return match;
                }
                if (!directChildrenOnly)
                {
                    foreach (T descendant in FindNodesByText<T>(child, text, false))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the child nodes of the given type that satisfy the predicate,
        /// descending into all levels unless only direct children are requested
        /// </summary>
        private static IEnumerable<T> FindNodes<T>(Node parent, Func<T, bool> predicate, bool directChildrenOnly) where T : Node
        {
            // This is an iterator, so the null check runs on the first MoveNext, not when
            // FindNodes is called.
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }
            foreach (Node child in parent.Nodes)
            {
                T match = child as T;
                if (match != null && predicate(match))
                {
                    yield return match;
                }
                if (!directChildrenOnly)
                {
                    foreach (T descendant in FindNodes<T>(child, predicate, false))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}
