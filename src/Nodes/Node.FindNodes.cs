/*
 * Lazily searches a node's subtree depth-first, each node before its descendants, yielding nodes
 * of type T that the predicate accepts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Nodes
{
   /// <summary>
   /// Contains all information required to create a node item
   /// </summary>
   public partial class Node : IComparable<Node>, ICloneable
   {
      internal static IEnumerable<T> FindNodes<T>(Node parent, Predicate<T> match, bool directChildrenOnly) where T : Node
      {
         // Because this is an iterator, the null check runs only when enumeration begins, not at
         // the call.
         if (match == null)
            throw new ArgumentNullException("match");

         foreach (Node child in parent.Nodes)
         {
            T candidate = child as T;
            if (candidate != null && match(candidate))
               yield return candidate;

            if (directChildrenOnly)
               continue;

            // Children that are not of type T are still searched.
            foreach (T descendant in FindNodes<T>(child, match, false))
               yield return descendant;
         }
      }
   }
}
