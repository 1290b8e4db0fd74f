/*
 * Holds a top color, a bottom color and an angle, and raises GradientChanged after each edit. An
 * instance is either standalone, keeping both colors in its own fields, or linked to a ColorHost
 * and a gradient id. A linked instance reads and writes its colors through that host. The id's
 * upper 16 bits pick the top color's slot and its lower 16 bits pick the bottom color's slot.
 * SetGradientId, CloneTo and Deserialize move or copy those colors between ids and hosts, and
 * Serialize/Deserialize use a four-field text form.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
    public class ColorGradient
    {
        /// <summary>
        /// Leaves the gradient id at its default and mIsStandalone false, so colors are read
        /// through pStorage.
        /// </summary>
        internal ColorGradient(ColorHost pStorage)
        {
            mStorage = pStorage;
        }
        internal ColorGradient(ColorHost pStorage, eColorGradient pGradientId)
            : this(pStorage, pGradientId, 90)
        { }
        internal ColorGradient(ColorHost pStorage, eColorGradient pGradientId, int pAngle)
        {
            Initialize(pStorage, pGradientId, pAngle);
        }
        internal ColorGradient() : this(Color.Empty, Color.Empty, 90)
        { }
        internal ColorGradient(ColorGradient pSource) : this(pSource.Top, pSource.Bottom, pSource.Angle)
        { }
        public ColorGradient(Color pTop, Color pBottom) : this(pTop, pBottom, 90)
        { }
        /// <summary>
        /// mIsStandalone is set before Top and Bottom are assigned, so the setters write the
        /// private fields rather than a storage that is null here.
        /// </summary>
        public ColorGradient(Color pTop, Color pBottom, int pAngle)
        {
            mIsStandalone = true;
            mAngle = pAngle;
            Top = pTop;
            Bottom = pBottom;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ColorGradientChangedEvent GradientChanged;

        internal eColorGradient GetGradientId()
        {
            return mGradientId;
        }
        /// <summary>
        /// Values not defined in eColorGradient throw. When the old id is not Unknown, both colors
        /// are read under the old id and written under the new one, so they follow the gradient to
        /// its new slots. From Unknown, only the id changes and the colors already stored under the
        /// new id show through. An unchanged id raises no event.
        /// </summary>
        internal void SetGradientId(eColorGradient pNewId)
        {
            if (mGradientId != pNewId)
            {
                if (!Enum.IsDefined(typeof(eColorGradient), pNewId))
                    throw new ArgumentOutOfRangeException();
                else
                {
                    if (mGradientId != eColorGradient.Unknown)
                    {
                        Color tTop = Top;
                        Color tBottom = Bottom;

                        mGradientId = pNewId;
                        Top = tTop;
                        Bottom = tBottom;
                    }
                    else
                        mGradientId = pNewId;

                    OnGradientChanged();
                }
            }
        }

        [Description("Gets or sets the gradient`s top or start color.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color Top
        {
            get
            {
                // For a linked instance, the slot is the id shifted right by 16, which is its
                // upper half.
                return mIsStandalone ? mTop : mStorage.GetColor((uint)GetGradientId() >> 16);
            }
            set
            {
                if (mIsStandalone)
                    mTop = value;
                else
                    mStorage.SetColor((uint)GetGradientId() >> 16, value);
                // Fires even when the value is unchanged, and Set(ColorGradient) or Clear fire it
                // once per property.
                OnGradientChanged();
            }
        }
        private bool ShouldSerializeTop()
        {
            return !Top.IsEmpty;
        }

        [Description("Gets or sets the gradient`s bottom or end color.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color Bottom
        {
            get
            {
                // For a linked instance, the slot is the id masked with 65535, which is its lower
                // 16 bits.
                return mIsStandalone ? mBottom : mStorage.GetColor((uint)GetGradientId() & 65535);
            }
            set
            {
                if (mIsStandalone)
                    mBottom = value;
                else
                    mStorage.SetColor((uint)GetGradientId() & 65535, value);
                OnGradientChanged();
            }
        }
        private bool ShouldSerializeBottom()
        {
            return !Bottom.IsEmpty;
        }

        /// <summary>
        /// Write-only shortcut that gives both ends the same color, raising GradientChanged twice.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color Solid
        {
            set
            {
                Top = value;
                Bottom = value;
            }
        }

        [Description("Gets or sets the gradient angle.")]
        [DefaultValue(90)]
        public int Angle
        {
            get
            {
                return mAngle;
            }
            // The angle is always held in this instance, even when linked, so the host is only
            // notified through OnColorChanged(0) and not told the new value.
            set
            {
                if (mAngle != value)
                {
                    mAngle = value;
                    if (!mIsStandalone)
                        mStorage.OnColorChanged(0);
                    OnGradientChanged();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEmpty
        {
            get
            {
                return Top.IsEmpty && Bottom.IsEmpty;
            }
        }

        /// <summary>
        /// Compares angle and both colors but not the gradient id or the storage, so two linked
        /// gradients on different ids with equal colors compare equal.
        /// </summary>
        public static bool operator == (ColorGradient pGradient1, ColorGradient pGradient2)
        {
            if (Object.ReferenceEquals(pGradient1, pGradient2))
                return true;
            else if (object.ReferenceEquals(pGradient1, null) || object.ReferenceEquals(pGradient2, null))
                return false;
            else
                return pGradient1.Angle == pGradient2.Angle && pGradient1.Top == pGradient2.Top && pGradient1.Bottom == pGradient2.Bottom;
        }
        public static bool operator != (ColorGradient pGradient1, ColorGradient pGradient2)
        {
            return !(pGradient1 == pGradient2);
        }

        public override string ToString()
        {
            return String.Format("Angle:{0}; Top:{1}; Bottom:{2}", Angle, ColorToString(Top), ColorToString(Bottom));
        }
        public override bool Equals(object obj)
        {
            return this == (obj as ColorGradient);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        private string ColorToString(Color pColor)
        {
            return pColor.IsEmpty ? "<Empty>" : String.Format("{0},{1},{2},{3}", pColor.A, pColor.R, pColor.G, pColor.B);
        }

        /// <summary>
        /// Only records the link. It does not read or write any color, so the gradient takes
        /// whatever the host already holds for this id.
        /// </summary>
        private void Initialize(ColorHost pStorage, eColorGradient pGradientId, int pAngle)
        {
            mStorage = pStorage;
            mGradientId = pGradientId;
            mAngle = pAngle;
        }

        /// <summary>
        /// Angle goes first because its setter fires only on change, while both color setters
        /// always fire.
        /// </summary>
        public void Clear()
        {
            Angle = 90;
            Top = Color.Empty;
            Bottom = Color.Empty;
        }
        public void Set(ColorGradient pSource)
        {
            Set(pSource.Top, pSource.Bottom, pSource.Angle);
        }
        public void Set(Color pTop, Color pBottom)
        {
            Set(pTop, pBottom, 90);
        }
        public void Set(Color pTop, Color pBottom, int pAngle)
        {
            Angle = pAngle;
            Top = pTop;
            Bottom = pBottom;
        }

        /// <summary>
        /// The new instance reads and writes the same host slots as this one, but its angle is a
        /// snapshot that later changes here do not follow.
        /// </summary>
        internal ColorGradient CreateLinkedCopy()
        {
            return new ColorGradient(mStorage, GetGradientId(), Angle);
        }
        /// <summary>
        /// Writes this gradient's current colors into pStorage under the same id, overwriting what
        /// that host held there.
        /// </summary>
        internal ColorGradient CloneTo(ColorHost pStorage)
        {
            ColorGradient result = new ColorGradient(pStorage, GetGradientId(), Angle);

            result.Top = Top;
            result.Bottom = Bottom;

            return result;
        }

        /// <summary>
        /// Produces "id;angle;top;bottom". Empty colors format as null, which String.Format renders
        /// as an empty field, so an empty top at angle 90 gives the form "id;90;;255,10,20,30".
        /// </summary>
        public string Serialize()
        {
            return String.Format("{0};{1};{2};{3}", (int)GetGradientId(), Angle, SerializeColor(Top), SerializeColor(Bottom));
        }
        /// <summary>
        /// Input that is null, empty or not exactly four fields is ignored. The id is assigned to
        /// the field directly, bypassing SetGradientId, so no colors move and no validation is
        /// done. An unparsable angle keeps the current one, while the colors are always
        /// overwritten, and an empty field gives Color.Empty.
        /// </summary>
        public void Deserialize(string pSourceData)
        {
            if (string.IsNullOrEmpty(pSourceData))
                return;

            string[] tData=pSourceData.Split(new char[] { ';' });
            if (tData.Length != 4)
                return;

            int tInt;
            if (int.TryParse(tData[0], out tInt))
                mGradientId = (eColorGradient)tInt;
            if (int.TryParse(tData[1], out tInt))
                Angle = tInt;
            Top = DeserializeColor(tData[2]);
            Bottom = DeserializeColor(tData[3]);
        }
        private string SerializeColor(Color pColor)
        {
            return pColor.IsEmpty ? null : String.Format("{0},{1},{2},{3}", pColor.A, pColor.R, pColor.G, pColor.B);
        }
        private Color DeserializeColor(string pStr)
        {
            Color tResult = Color.Empty;

            if (!String.IsNullOrEmpty(pStr))
            {
                string[] tArr = pStr.Split(new char[] { ',' });
                // Any count other than four components yields Color.Empty. An unparsable component
                // becomes 0, so "x,10,20,30" gives A=0. Out-of-range numbers make Color.FromArgb
                // throw ArgumentException.
                if (tArr.Length == 4)
                {
                    int tA, tR, tG, tB;
                    int.TryParse(tArr[0], out tA);
                    int.TryParse(tArr[1], out tR);
                    int.TryParse(tArr[2], out tG);
                    int.TryParse(tArr[3], out tB);
                    tResult = Color.FromArgb(tA, tR, tG, tB);
                }
            }

            return tResult;
        }

        private void OnGradientChanged()
        {
            if (GradientChanged != null)
                GradientChanged(this);
        }

        private ColorHost mStorage;
        private bool mIsStandalone;
        private eColorGradient mGradientId;
        private Color mTop;
        private Color mBottom;
        private int mAngle = 90;
    }
}
