/*
 * Keeps at most one ColorGradient per eColorGradient id, all created linked to the owning
 * ColorHost, so their colors live in that host. Entries are created on demand by Get or
 * CreateAndSet. Set either installs a gradient under an id, moving its colors there, or wipes and
 * drops the id when given null or an empty gradient. CopyTo rebuilds another storage from clones
 * bound to that storage's owner.
 */
using System.Collections.Generic;
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
    public class ColorGradientStorage
    {
        internal ColorGradientStorage(ColorHost pTree)
        {
            mOwner = pTree;
            mGradients = new Dictionary<eColorGradient, ColorGradient>();
        }

        internal IEnumerable<KeyValuePair<eColorGradient, ColorGradient>> GetGradients()
        {
            return mGradients;
        }

        internal bool Contains(eColorGradient pGradientId)
        {
            return mGradients.ContainsKey(pGradientId);
        }
        internal ColorGradient Get(eColorGradient pGradientId, bool pAddInNecessary)
        {
            return Get(pGradientId, pAddInNecessary, false);
        }
        /// <summary>
        /// Creates and registers a linked gradient only when pAddInNecessary is set. With
        /// pRemoveEmpty, an existing entry whose colors are both empty is dropped and null is
        /// returned, even if pAddInNecessary is set.
        /// </summary>
        internal ColorGradient Get(eColorGradient pGradientId, bool pAddInNecessary, bool pRemoveEmpty)
        {
            ColorGradient tResult = null;

            if (mGradients.ContainsKey(pGradientId))
            {
                tResult = mGradients[pGradientId];
                if (pRemoveEmpty && tResult.IsEmpty)
                {
                    mGradients.Remove(pGradientId);
                    return null;
                }
            }
            else
                if (pAddInNecessary)
                {
                    tResult = new ColorGradient(mOwner, pGradientId);
                    mGradients.Add(pGradientId, tResult);
                }

            return tResult;
        }

        public void Set(eColorGradient pGradientId, ColorGradient pGradient)
        {
            if (pGradient != null && !pGradient.IsEmpty)
            {
                // The old entry is removed only if it compares equal by value, which uses
                // ColorGradient's == on angle and colors. SetGradientId then moves the colors to
                // the new id's slots, within the gradient's own storage.
                if (pGradient.GetGradientId() != pGradientId)
                {
                    if (mGradients.ContainsKey(pGradient.GetGradientId()) && mGradients[pGradient.GetGradientId()] == pGradient)
                        mGradients.Remove(pGradient.GetGradientId());
                    pGradient.SetGradientId(pGradientId);
                }

                mGradients[pGradientId] = pGradient;
            }
            else if (mGradients.ContainsKey(pGradientId))
            {
                // The colors are emptied before removal so the host's slots for this id are
                // cleared too, not just the dictionary entry.
                ColorGradient tGradient = mGradients[pGradientId];
                tGradient.Top = Color.Empty;
                tGradient.Bottom = Color.Empty;
                mGradients.Remove(pGradientId);
            }
        }
        public void CreateAndSet(eColorGradient pGradientId, Color pSolidColor)
        {
            CreateAndSet(pGradientId, pSolidColor, pSolidColor, eGradientAngle.TopToBottom);
        }
        public void CreateAndSet(eColorGradient pGradientId, Color pTop, Color pBottom)
        {
            CreateAndSet(pGradientId, pTop, pBottom, eGradientAngle.TopToBottom);
        }
        /// <summary>
        /// Any int is cast to eGradientAngle and back unchanged, so undefined values such as 45
        /// pass through as the angle.
        /// </summary>
        public void CreateAndSet(eColorGradient pGradientId, Color pTop, Color pBottom, int pAngle)
        {
            CreateAndSet(pGradientId, pTop, pBottom, (eGradientAngle)pAngle);
        }
        public void CreateAndSet(eColorGradient pGradientId, Color pTop, Color pBottom, eGradientAngle pAngle)
        {
            // An existing entry is reused, so references handed out earlier by Get keep seeing the
            // new colors.
            ColorGradient tGradient;
            if (mGradients.ContainsKey(pGradientId))
                tGradient = mGradients[pGradientId];
            else
                tGradient = new ColorGradient(mOwner, pGradientId);
            tGradient.Top = pTop;
            tGradient.Bottom = pBottom;
            tGradient.Angle = (int)pAngle;
            mGradients[pGradientId] = tGradient;
        }

        public void CopyTo(ColorGradientStorage pDestStorage)
        {
            // The destination's old entries are dropped without emptying their colors. Each clone
            // writes its colors into the destination owner under the same id.
            pDestStorage.mGradients.Clear();
            foreach (KeyValuePair<eColorGradient, ColorGradient> tKeyValue in mGradients)
                pDestStorage.mGradients.Add(tKeyValue.Key, tKeyValue.Value.CloneTo(pDestStorage.mOwner));
        }

        /// <summary>
        /// Only forgets the entries. The colors stored in the host for those ids stay in place.
        /// </summary>
        public void Clear()
        {
            mGradients.Clear();
        }

        private ColorHost mOwner;
        private Dictionary<eColorGradient, ColorGradient> mGradients;
    }
}
