using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Events.Treeviews;

namespace QuataVik.FlexibleTreeView.Themes
{
    /// <summary>
    /// Contains colors that used by treeview.
    /// </summary>
    public class ColorCollection : IDisposable, IColorPalette
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorCollection"/> class.
        /// </summary>
        internal ColorCollection()
        {
            // Clear runs first so the color array and gradient storage exist before anything reads
            // them. The ColorChanged it raises reaches no handler, since none can be attached yet.
            Clear();

            // Each sub-collection keeps a reference to this instance and goes through GetColor and
            // Gradients on every access. They therefore see the new array or storage after Clear
            // or a load replaces them.
            this.text = new TextColorCollection(this);
            this.node = new NodeColorCollection(this);
            this.nodeControl = new NodeControlColorCollection(this);
            this.background = new BackgroundColorCollection(this);
            this.column = new ColumnColorCollectionEx(this);
            this.appearance = new AppearanceColorCollection(this);
            this.summary = new SummaryColorCollection(this);
        }



        /// <summary>
        /// Occurs when one of the color properties has changed.
        /// </summary>
        [TreeviewPersonalEvent]
        public event ColorChangedEventHandler ColorChanged;

        /// <summary>
        /// Gets or sets the color of the specified identifier.
        /// </summary>
        /// <value>The color value.</value>
        public Color this[eColor color]
        {
            get
            {
                // The enum value is used directly as the array index. A value outside the array
                // throws IndexOutOfRangeException.
                return this.GetColor((int)color);
            }
            set
            {
                // Goes through SetColor, so ColorChanged fires only for an actual change.
                this.SetColor((int)color, value);
            }
        }

        /// <summary>
        /// Gets the color gradient collection.
        /// </summary>
        /// <value>The color gradient collection.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColorGradientStorage Gradients
        {
            get
            {
                return this.gradients;
            }
            // Only Clear replaces the storage. A reference taken from Gradients before a Clear
            // points at the old storage and no longer affects this collection.
            private set
            {
                this.gradients = value;
            }
        }

        /// <summary>
        /// Gets color settings of a text content.
        /// </summary>
        /// <value>The instance of <see cref="TextColorCollection"/> class.</value>
        [Description("Gets color settings of a text content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TextColorCollection Text
        {
            // Content visibility makes the designer write this object's properties in place. That
            // fits a sub-collection created once in the constructor and never replaced.
            get
            {
                return this.text;
            }
        }

        /// <summary>
        /// Gets color settings of a node content.
        /// </summary>
        /// <value>The instance of <see cref="NodeColorCollection"/> class.</value>
        [Description("Gets color settings of a node content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NodeColorCollection Node
        {
            get
            {
                return this.node;
            }
        }

        /// <summary>
        /// Gets color settings of the treeview background.
        /// </summary>
        /// <value>The instance of <see cref="BackgroundColorCollection"/> class.</value>
        [Description("Gets color settings of the treeview background.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public BackgroundColorCollection Background
        {
            get
            {
                return this.background;
            }
        }

        /// <summary>
        /// Gets color settings of the column content.
        /// </summary>
        /// <value>The instance of <see cref="ColumnColorCollection"/> class.</value>
        [Description("Gets color settings of the column content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ColumnColorCollection Column
        {
            // The field is typed as the base ColumnColorCollection but holds a
            // ColumnColorCollectionEx, which routes the base class's hooks back to this
            // collection.
            get
            {
                return this.column;
            }
        }

        /// <summary>
        /// Gets color settings of the treeview appearance.
        /// </summary>
        /// <value>The instance of <see cref="AppearanceColorCollection"/> class.</value>
        [Description("Gets color settings of the treeview appearance.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AppearanceColorCollection Appearance
        {
            get
            {
                return this.appearance;
            }
        }

        /// <summary>
        /// Gets color settings of the node control content.
        /// </summary>
        /// <value>The instance of <see cref="NodeControlColorCollection"/> class.</value>
        [Description("Gets color settings of the node control content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NodeControlColorCollection NodeControl
        {
            get
            {
                return this.nodeControl;
            }
        }

        /// <summary>
        /// Gets color settings of the treeview summaries.
        /// </summary>
        /// <value>The instance of <see cref="SummaryColorCollection"/> class.</value>
        [Description("Gets color settings of the treeview summaries.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SummaryColorCollection Summary
        {
            get
            {
                return this.summary;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Nothing is released here. Handlers stay attached and the colors stay readable after
            // this call.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Copies to the specified destination.
        /// </summary>
        /// <param name="destination">The destination that will receive the values.</param>
        public void CopyTo(ColorCollection destination)
        {
            // Copies into the destination's existing array element by element. The destination
            // must have at least as many slots, which holds for every array made by ClearColors.
            // No ColorChanged is raised on the destination, and a null destination throws.
            for (int i = 0; i < this.colors.Length; ++i)
            {
                destination.colors[i] = this.colors[i];
            }

            // The destination keeps its own storage object; only its contents are updated through
            // the storage's CopyTo.
            this.Gradients.CopyTo(destination.Gradients);
        }

        /// <summary>
        /// Clears colors.
        /// </summary>
        public void Clear()
        {
            // The array and the storage are both replaced, not emptied in place, before handlers
            // run. A handler that reads colors therefore sees the cleared state.
            this.ClearColors();

            this.Gradients = new ColorGradientStorage(this);

            // One notification with id 0 covers the whole reset, rather than one per color.
            this.OnColorChanged(0);
        }

        private void ClearColors()
        {
            // Every slot starts as Color.Empty, which the XML saver and the ShouldSerialize
            // methods treat as unset. The array length bounds every id that GetColor and SetColor
            // accept.
            this.colors = new Color[117];
        }

        /// <summary>
        /// Gets color by specified color identifier.
        /// </summary>
        /// <param name="colorId">The color identifier.</param>
        /// <returns>The color.</returns>
        public Color GetColor(int colorId)
        {
            // There is no check beyond the array's own. An id past the end throws
            // IndexOutOfRangeException, and an unset id returns Color.Empty.
            return this.colors[colorId];
        }

        /// <summary>
        /// Sets the specified color.
        /// </summary>
        /// <param name="colorId">The color identifier.</param>
        /// <param name="colorValue">The color value.</param>
        public void SetColor(int colorId, Color colorValue)
        {
            // Color equality compares the name as well as the ARGB value. Replacing Color.Red with
            // Color.FromArgb(255, 0, 0) therefore counts as a change and raises the event.
            // Assigning an equal value raises nothing.
            if (this.colors[colorId] != colorValue)
            {
                this.colors[colorId] = colorValue;

                this.OnColorChanged(colorId);
            }
        }

        /// <summary>
        /// Called when color has changed.
        /// </summary>
        /// <param name="changedColorId">The identifier of changed color.</param>
        public void OnColorChanged(int changedColorId)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invoke.
            var colorChanged = this.ColorChanged;

            if (colorChanged == null)
            {
                return;
            }

            // Handlers run synchronously on the calling thread, inside SetColor, Clear or a load.
            colorChanged(this, changedColorId);
        }

        /// <summary>
        /// Saves the color collection to the specified XML file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void SaveToXml(string fileName)
        {
            var document = XmlDocumentFactory.CreateXmlDocument("TreeviewColor");

            this.SaveToXmlDocument(document);

            // Overwrites any existing file at fileName.
            document.Save(fileName);
        }

        /// <summary>
        /// Saves the color collection to the specified <see cref="XmlDocument"/>.
        /// </summary>
        /// <param name="document">The <see cref="XmlDocument"/>.</param>
        public void SaveToXmlDocument(XmlDocument document)
        {
            // The collection is written as a child of the root element, not as the root itself.
            this.SaveToXmlElement(document.DocumentElement);
        }

        /// <summary>
        /// Saves the color collection to the specified <see cref="XmlElement"/>.
        /// </summary>
        /// <param name="element">The <see cref="XmlElement"/>.</param>
        public void SaveToXmlElement(XmlElement element)
        {
            // A node without an owner document cannot create children, so nothing is written.
            if (element.OwnerDocument == null)
            {
                return;
            }

            // The element is named after the runtime type, so a subclass saves under its own name
            // and only that type finds it again on load. Saving twice into the same element
            // appends a second child, and loading reads only the first.
            var colorCollectionElement = element.OwnerDocument.CreateElement(this.GetType().Name);

            element.AppendChild(colorCollectionElement);

            // The loader finds both parts by element name, so their order here is not relied on.
            this.SaveColorsToXmlElement(colorCollectionElement);
            this.SaveGradientsToXmlElement(colorCollectionElement);
        }

        private void SaveColorsToXmlElement(XmlElement colorCollectionElement)
        {
            // This element is written even when every color is empty. Loading the file then resets
            // all colors instead of keeping the current ones.
            var colorsElement = colorCollectionElement.OwnerDocument.CreateElement("Colors");
            colorCollectionElement.AppendChild(colorsElement);

            for (int i = 0; i < this.colors.Length; ++i)
            {
                var color = this.colors[i];

                // Unset colors are left out. On load they come back as Color.Empty because the
                // array is cleared first.
                if (color.IsEmpty)
                {
                    continue;
                }

                // The element is named after the eColor member for this index, not after the
                // wrapper property. For example it is NodeSelectionRectBkgnd, not
                // NodeSelectionRectBackground. Renaming an eColor member makes older files'
                // entries be skipped on load.
                string colorCode = Enum.GetName(typeof(eColor), i);

                var colorElement = colorCollectionElement.OwnerDocument.CreateElement(colorCode);
                SaveColorValueToXmlElement(colorElement, ref color);
                colorsElement.AppendChild(colorElement);
            }
        }

        private static void SaveColorValueToXmlElement(XmlElement element, ref Color color)
        {
            var colorAttribute = element.OwnerDocument.CreateAttribute("Value");
            // Stored as R,G,B,A, and the loader reads alpha from the fourth group.
            // Color.FromArgb(128, 10, 20, 30) is written as "10,20,30,128". Only the ARGB value is
            // kept, so a named or system color comes back as a plain fixed color.
            colorAttribute.Value = string.Format("{0},{1},{2},{3}", color.R, color.G, color.B, color.A);
            element.Attributes.Append(colorAttribute);
        }

        private void SaveGradientsToXmlElement(XmlElement colorCollectionElement)
        {
            var gradientsElement = colorCollectionElement.OwnerDocument.CreateElement("Gradients");
            colorCollectionElement.AppendChild(gradientsElement);

            // Every stored gradient gets an element. An empty one gets no Angle attribute, and the
            // loader skips elements without one, so empty gradients are not restored.
            foreach (var data in this.Gradients.GetEntries())
            {
                string gradientCode = Enum.GetName(typeof(eColorGradient), data.Key);

                var gradientElement = colorCollectionElement.OwnerDocument.CreateElement(gradientCode);
                ColorCollection.SaveGradientToXmlElement(gradientElement, data.Value);
                gradientsElement.AppendChild(gradientElement);
            }
        }

        private static void SaveGradientToXmlElement(XmlElement element, ColorGradient gradient)
        {
            if (gradient.IsEmpty)
            {
                return;
            }

            var gradientAttribute = element.OwnerDocument.CreateAttribute("Angle");
            // Only the angle is written. The loader rebuilds each gradient from its id and this
            // angle using int.TryParse, so the angle must print as a plain integer.
            gradientAttribute.Value = gradient.Angle.ToString();
            element.Attributes.Append(gradientAttribute);
        }

        /// <summary>
        /// Loads the color collection from the specified XML file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void LoadFromXml(string fileName)
        {
            var document = new XmlDocument();
            // With no resolver, DTD references and external entities in the file are not fetched
            // during Load.
            document.XmlResolver = null;
            // A missing file or malformed XML throws here, before any color or gradient has
            // changed.
            document.Load(fileName);

            this.LoadFromXmlDocument(document);
        }

        /// <summary>
        /// Loads the color collection from the specified <see cref="XmlDocument"/>.
        /// </summary>
        /// <param name="document">The <see cref="XmlDocument"/>.</param>
        public void LoadFromXmlDocument(XmlDocument document)
        {
            this.LoadFromXmlElement(document.DocumentElement);
        }

        /// <summary>
        /// Loads the color collection from the specified <see cref="XmlElement"/>.
        /// </summary>
        /// <param name="element">The <see cref="XmlElement"/>.</param>
        public void LoadFromXmlElement(XmlElement element)
        {
            // The indexer returns the first child element with this type's name. Without one,
            // nothing changes and no event is raised.
            var colorCollectionElement = element[this.GetType().Name];
            if (colorCollectionElement == null)
            {
                return;
            }

            // Each part is optional. A missing Colors or Gradients element leaves that part as it
            // was.
            this.LoadColorsFromXmlElement(colorCollectionElement);
            this.LoadGradientsFromXmlElement(colorCollectionElement);
        }

        private void LoadColorsFromXmlElement(XmlElement colorCollectionElement)
        {
            var colorsElement = colorCollectionElement["Colors"];
            if (colorsElement == null)
            {
                return;
            }

            // Once a Colors element exists, every color is reset, so ids absent from the file end
            // up as Color.Empty.
            this.ClearColors();

            // Requires exactly four comma-separated digit runs with no spaces. "255,0,0" or "255,
            // 0, 0, 255" do not match and leave that color Empty.
            var colorValuePattern = new Regex("^(\\d+),(\\d+),(\\d+),(\\d+)$");

            // ChildNodes also yields comment nodes. Their name "#comment" fails Enum.Parse below,
            // so they are skipped before their null Attributes is read.
            foreach (XmlNode colorElement in colorsElement.ChildNodes)
            {
                eColor colorId;
                try
                {
                    // Enum.Parse is case-sensitive here, so "textenabled" does not match
                    // TextEnabled and the entry is skipped.
                    colorId = (eColor)Enum.Parse(typeof(eColor), colorElement.Name);
                }
                catch
                {
                    // Abnormal color identifier found. Go to another.
                    continue;
                }

                var colorValueAttribute = colorElement.Attributes["Value"];
                if (colorValueAttribute == null || string.IsNullOrEmpty(colorValueAttribute.Value))
                {
                    // Attribute not found or empty. Go to another.
                    continue;
                }

                var colorValue = colorValuePattern.Match(colorValueAttribute.Value);
                if (colorValue.Success)
                {
                    // Alpha is group 4 because the saver writes R,G,B,A. The array is written
                    // directly rather than through SetColor, so no event fires per color.
                    this.colors[(int)colorId] = Color.FromArgb(
                        ColorCollection.ParseColorComponent(colorValue.Groups[4].Value),
                        ColorCollection.ParseColorComponent(colorValue.Groups[1].Value),
                        ColorCollection.ParseColorComponent(colorValue.Groups[2].Value),
                        ColorCollection.ParseColorComponent(colorValue.Groups[3].Value));
                }
            }

            // One notification covers the whole load, and it is raised even if no entry was
            // usable.
            this.OnColorChanged(0);
        }

        /// <summary>
        /// A digit run above 255, such as "300", does not fit a byte and yields 0 instead of
        /// rejecting the whole color.
        /// </summary>
        private static byte ParseColorComponent(string value)
        {
            byte result;
            return byte.TryParse(value, out result) ? result : (byte)0;
        }

        private void LoadGradientsFromXmlElement(XmlElement colorCollectionElement)
        {
            var gradients = colorCollectionElement["Gradients"];
            if (gradients == null)
            {
                return;
            }

            // Once a Gradients element exists, the stored gradients are cleared first, so
            // gradients absent from the file are gone after the load.
            this.Gradients.Clear();

            foreach (XmlNode gradientElement in gradients.ChildNodes)
            {
                eColorGradient gradientId;
                try
                {
                    gradientId = (eColorGradient)Enum.Parse(typeof(eColorGradient), gradientElement.Name);
                }
                catch
                {
                    // Abnormal gradient identifier found. Go to another.
                    continue;
                }

                // The first element for an id wins, and later duplicates are ignored.
                if (this.Gradients.ContainsGradient(gradientId))
                {
                    continue;
                }

                var gradientAngleAttribute = gradientElement.Attributes["Angle"];
                if (gradientAngleAttribute == null || string.IsNullOrEmpty(gradientAngleAttribute.Value))
                {
                    // Attribute not found or empty. Go to another.
                    continue;
                }

                int angleValue;
                // A fractional angle such as "45.5" fails int.TryParse, and that gradient is
                // skipped.
                if (!int.TryParse(gradientAngleAttribute.Value, out angleValue))
                {
                    // Abnormal angle value found. Go to another.
                    continue;
                }

                var gradient = new ColorGradient(this, gradientId, angleValue);
                this.Gradients.AssignGradient(gradientId, gradient, true);
            }
        }



        /// <summary>
        /// Appearance color collection.
        /// </summary>
        public class AppearanceColorCollection
        {
            /// <summary>
            /// Gets or sets the treeview border color.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the treeview border color.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color TreeBorder
            {
                get
                {
                    // Persisted in XML under the eColor name TreeBorder.
                    return this.colors.GetColor((int)eColor.TreeBorder);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TreeBorder, value);
                }
            }

            /// <summary>
            /// The designer's serializer finds this method by name through reflection. It must keep
            /// the ShouldSerialize prefix followed by the property's exact name. Only Color.Empty
            /// counts as unset; Color.Transparent is not Empty and is serialized.
            /// </summary>
            private bool ShouldSerializeTreeBorder()
            {
                return !this.TreeBorder.IsEmpty;
            }

            /// <summary>
            /// Keeps the owning collection rather than its array, so the array swaps done by Clear
            /// and loading stay visible here.
            /// </summary>
            internal AppearanceColorCollection(ColorCollection color)
            {
                this.colors = color;
            }
            /// <summary>
            /// Hidden from the debugger so that only the color properties show when inspecting.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection colors;
        }

        /// <summary>
        /// Background color collection.
        /// </summary>
        public class BackgroundColorCollection
        {
            /// <summary>
            /// Gets or sets the background color of the node selection rectangle when selecting by mouse.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the background color of the node selection rectangle when selecting by mouse.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color NodeSelectionRectBackground
            {
                get
                {
                    // Persisted in XML under the eColor name NodeSelectionRectBkgnd, not under
                    // this property's name.
                    return this.colors.GetColor((int)eColor.NodeSelectionRectBkgnd);
                }
                set
                {
                    // Assigning the current value again is silent. A different value raises
                    // ColorChanged with the NodeSelectionRectBkgnd id.
                    this.colors.SetColor((int)eColor.NodeSelectionRectBkgnd, value);
                }
            }

            private bool ShouldSerializeNodeSelectionRectBackground()
            {
                return !this.NodeSelectionRectBackground.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the border color of the node selection rectangle when selecting by mouse.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the border color of the node selection rectangle when selecting by mouse.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color NodeSelectionRectBorder
            {
                get
                {
                    // Persisted in XML under NodeSelectionRectBorder.
                    return this.colors.GetColor((int)eColor.NodeSelectionRectBorder);
                }
                set
                {
                    this.colors.SetColor((int)eColor.NodeSelectionRectBorder, value);
                }
            }

            private bool ShouldSerializeNodeSelectionRectBorder()
            {
                return !this.NodeSelectionRectBorder.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the background color of the odd node row in the enabled and focused treeview.
            /// </summary>
            /// <value>The instance of <see cref="ColorGradient"/> class.</value>
            [Description("Gets or sets the background color of the odd node row in the enabled and focused treeview.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
            [TypeConverter(typeof(ExpandableObjectConverter))]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public ColorGradient OddRowBackground
            {
                get
                {
                    return this.colors.Gradients.Lookup(eColorGradient.OddRowBkgnd, true, false);
                }
                set
                {
                    // Writes into whatever storage Gradients holds now, so after a Clear the value
                    // lands in the new storage.
                    this.colors.Gradients.AssignGradient(eColorGradient.OddRowBkgnd, value, true);
                }
            }

            /// <summary>
            /// Presence is checked first, so only a stored gradient is asked whether it is empty.
            /// </summary>
            private bool ShouldSerializeOddRowBackground()
            {
                return this.colors.Gradients.ContainsGradient(eColorGradient.OddRowBkgnd) && !this.OddRowBackground.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the background color of the even node row in the enabled and focused treeview.
            /// </summary>
            /// <value>The instance of <see cref="ColorGradient"/> class.</value>
            [Description("Gets or sets the background color of the even node row in the enabled and focused treeview.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
            [TypeConverter(typeof(ExpandableObjectConverter))]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public ColorGradient EvenRowBackground
            {
                get
                {
                    return this.colors.Gradients.Lookup(eColorGradient.EvenRowBkgnd, true, false);
                }
                set
                {
                    this.colors.Gradients.AssignGradient(eColorGradient.EvenRowBkgnd, value, true);
                }
            }

            private bool ShouldSerializeEvenRowBackground()
            {
                return this.colors.Gradients.ContainsGradient(eColorGradient.EvenRowBkgnd) && !this.EvenRowBackground.IsEmpty;
            }

            /// <summary>
            /// Keeps the owning collection so colors and gradients are always read from its current
            /// array and storage.
            /// </summary>
            internal BackgroundColorCollection(ColorCollection color)
            {
                this.colors = color;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection colors;
        }

        /// <summary>
        /// Column color collection.
        /// </summary>
        public class ColumnColorCollectionEx : ColumnColorCollection
        {
            /// <summary>
            /// Gets color by specified value.
            /// </summary>
            /// <param name="color">The value.</param>
            /// <returns>The color value.</returns>
            protected override Color GetColorValue(eColor color)
            {
                // The base class's abstract hooks land on the owning collection's shared array and
                // gradient storage.
                return this.colors.GetColor((int)color);
            }

            /// <summary>
            /// Sets the specified color value.
            /// </summary>
            /// <param name="color">The value.</param>
            /// <param name="colorValue">The color value.</param>
            protected override void SetColorValue(eColor color, ref Color colorValue)
            {
                // SetColor takes the color by value, so nothing flows back through the ref
                // parameter.
                this.colors.SetColor((int)color, colorValue);
            }

            /// <summary>
            /// Gets the gradient of color by specified gradient identifier.
            /// </summary>
            /// <param name="gradientId">The gradient value.</param>
            /// <returns>The gradient of color.</returns>
            protected override ColorGradient GetColorGradient(eColorGradient gradientId)
            {
                return this.colors.Gradients.Lookup(gradientId, true, false);
            }

            /// <summary>
            /// Sets the gradient of color by specified gradient identifier.
            /// </summary>
            /// <param name="gradientId">The gradient value.</param>
            /// <param name="gradient">The gradient of color.</param>
            protected override void SetColorGradient(eColorGradient gradientId, ColorGradient gradient)
            {
                // Goes through the shared storage, so the value is visible through every other
                // sub-collection that reads the same gradient id.
                this.colors.Gradients.AssignGradient(gradientId, gradient, true);
            }

            /// <summary>
            /// Checks a gradients collection contains a color with specified gradient identifier.
            /// </summary>
            /// <param name="gradientId">The gradient value.</param>
            protected override bool Contains(eColorGradient gradientId)
            {
                // Reports what the owning collection's current storage holds. After Clear or a
                // Gradients load, this reflects the new contents.
                return this.colors.Gradients.ContainsGradient(gradientId);
            }

            internal ColumnColorCollectionEx(ColorCollection color)
            {
                this.colors = color;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection colors;
        }

        /// <summary>
        /// Node color collection.
        /// </summary>
        public class NodeColorCollection
        {
            /// <summary>
            /// Gets or sets the color of the horizontal line that's divides two node rows.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the color of the horizontal line that's divides two node rows.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color RowHorzSeparator
            {
                get
                {
                    // Persisted in XML under RowHorzSeparator.
                    return this.colors.GetColor((int)eColor.RowHorzSeparator);
                }
                set
                {
                    this.colors.SetColor((int)eColor.RowHorzSeparator, value);
                }
            }

            private bool ShouldSerializeRowHorzSeparator()
            {
                return !this.RowHorzSeparator.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the color of lines between nodes.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the color of lines between nodes.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color NodeLine
            {
                get
                {
                    return this.colors.GetColor((int)eColor.NodeLine);
                }
                set
                {
                    this.colors.SetColor((int)eColor.NodeLine, value);
                }
            }

            private bool ShouldSerializeNodeLine()
            {
                return !this.NodeLine.IsEmpty;
            }

            /// <summary>
            /// Keeps the owning collection, not its array, so resets and loads stay visible here.
            /// </summary>
            internal NodeColorCollection(ColorCollection color)
            {
                this.colors = color;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection colors;
        }

        /// <summary>
        /// Node control color collection.
        /// </summary>
        public class NodeControlColorCollection
        {
            /// <summary>
            /// Gets the color settings of an expandable node control inside treeview.
            /// </summary>
            /// <value>The instance of <see cref="ExpandableControlColorCollection"/> class.</value>
            [Description("Gets the color settings of an expandable node control inside treeview.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
            [TypeConverter(typeof(ExpandableObjectConverter))]
            public ExpandableControlColorCollection ExpandableControl
            {
                get
                {
                    return this.expandable;
                }
            }

            /// <summary>
            /// Gets the color settings of the NodeColorPicker node control inside treeview.
            /// </summary>
            /// <value>The instance of <see cref="ColorPickerColorCollection"/> class.</value>
            [Description("Gets the color settings of the NodeColorPicker node control inside treeview.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
            [TypeConverter(typeof(ExpandableObjectConverter))]
            public ColorPickerColorCollection ColorPickerControl
            {
                get
                {
                    return this.colorPicker;
                }
            }

            internal NodeControlColorCollection(ColorCollection color)
            {
                // This collection holds no colors itself. Both inner collections are handed the
                // owning collection and share its array.
                this.expandable = new ExpandableControlColorCollection(color);
                this.colorPicker = new ColorPickerColorCollection(color);
            }

            /// <summary>
            /// Color picker node control color collection.
            /// </summary>
            public class ColorPickerColorCollection
            {
                /// <summary>
                /// Gets or sets the NodeColorPicker node control color preview area's border color.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets the NodeColorPicker node control color preview area's border color.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color Border
                {
                    get
                    {
                        // Persisted in XML under the eColor name NCColorPickerBorder.
                        return this.colors.GetColor((int)eColor.NCColorPickerBorder);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCColorPickerBorder, value);
                    }
                }

                private bool ShouldSerializeBorder()
                {
                    return !this.Border.IsEmpty;
                }

                /// <summary>
                /// Keeps the owning collection so its array replacements stay visible here.
                /// </summary>
                internal ColorPickerColorCollection(ColorCollection color)
                {
                    this.colors = color;
                }
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private readonly ColorCollection colors;
            }

            /// <summary>
            /// Expandable node control color collection.
            /// </summary>
            public class ExpandableControlColorCollection
            {
                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node in the enabled and focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node in the enabled and focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabled
                {
                    get
                    {
                        // Every description color of this class is persisted under an eColor name
                        // starting with NCExpandableDescr, for this one NCExpandableDescrEnabled.
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabled);
                    }
                    set
                    {
                        // Raises ColorChanged with this id only when the value differs, including
                        // a difference in name alone.
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabled, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabled()
                {
                    return !this.DescriptionEnabled.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node in the enabled but not focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node in the enabled but not focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabledInactive
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabledInactive);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabledInactive, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabledInactive()
                {
                    return !this.DescriptionEnabledInactive.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, selected and not focused node in the enabled and focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, selected and not focused node in the enabled and focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabledSelected
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabledSelected);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabledSelected, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabledSelected()
                {
                    return !this.DescriptionEnabledSelected.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, selected and not focused node in the enabled but not focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, selected and not focused node in the enabled but not focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabledSelectedInactive
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabledSelectedInactive);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabledSelectedInactive, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabledSelectedInactive()
                {
                    return !this.DescriptionEnabledSelectedInactive.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, selected and focused node in the enabled and focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, selected and focused node in the enabled and focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabledFocused
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabledFocused);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabledFocused, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabledFocused()
                {
                    return !this.DescriptionEnabledFocused.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, selected and focused node in the enabled but not focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, selected and focused node in the enabled but not focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabledFocusedInactive
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabledFocusedInactive);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabledFocusedInactive, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabledFocusedInactive()
                {
                    return !this.DescriptionEnabledFocusedInactive.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node that's under the mouse cursor in the enabled and focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node that's under the mouse cursor in the enabled and focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabledHot
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabledHot);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabledHot, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabledHot()
                {
                    return !this.DescriptionEnabledHot.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node that's under the mouse cursor in the enabled but not focused treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within an enabled, not selected and not focused node that's under the mouse cursor in the enabled but not focused treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionEnabledHotInactive
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrEnabledHotInactive);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrEnabledHotInactive, value);
                    }
                }

                private bool ShouldSerializeDescriptionEnabledHotInactive()
                {
                    return !this.DescriptionEnabledHotInactive.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within a disabled, not selected and not focused node in the enabled and focused treeview or within an enabled node in the disabled treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within a disabled, not selected and not focused node in the enabled and focused treeview or within an enabled node in the disabled treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionDisabled
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrDisabled);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrDisabled, value);
                    }
                }

                private bool ShouldSerializeDescriptionDisabled()
                {
                    // Empty here means unset, so a transparent color assigned on purpose is still
                    // serialized.
                    return !this.DescriptionDisabled.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within a disabled, selected and not focused node in the enabled and focused treeview or within an enabled, selected and not focused node in the disabled treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within a disabled, selected and not focused node in the enabled and focused treeview or within an enabled, selected and not focused node in the disabled treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionDisabledSelected
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrDisabledSelected);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrDisabledSelected, value);
                    }
                }

                private bool ShouldSerializeDescriptionDisabledSelected()
                {
                    return !this.DescriptionDisabledSelected.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within a disabled, selected and focused node in the enabled and focused treeview or within an enabled, selected and focused node in the disabled treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within a disabled, selected and focused node in the enabled and focused treeview or within an enabled, selected and focused node in the disabled treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionDisabledFocused
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrDisabledFocused);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrDisabledFocused, value);
                    }
                }

                private bool ShouldSerializeDescriptionDisabledFocused()
                {
                    return !this.DescriptionDisabledFocused.IsEmpty;
                }

                /// <summary>
                /// Gets or sets an expandable node control's description text color within a disabled, not selected and not focused node that's under the mouse cursor in the enabled and focused treeview or within an enabled node that's under mouse cursor in the disabled treeview.
                /// </summary>
                /// <value>The color value.</value>
                [Description("Gets or sets an expandable node control's description text color within a disabled, not selected and not focused node that's under the mouse cursor in the enabled and focused treeview or within an enabled node that's under mouse cursor in the disabled treeview.")]
                [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
                public Color DescriptionDisabledHot
                {
                    get
                    {
                        return this.colors.GetColor((int)eColor.NCExpandableDescrDisabledHot);
                    }
                    set
                    {
                        this.colors.SetColor((int)eColor.NCExpandableDescrDisabledHot, value);
                    }
                }

                private bool ShouldSerializeDescriptionDisabledHot()
                {
                    return !this.DescriptionDisabledHot.IsEmpty;
                }

                /// <summary>
                /// Keeps the owning collection so the array swaps done by Clear and loading stay
                /// visible here.
                /// </summary>
                internal ExpandableControlColorCollection(ColorCollection color)
                {
                    this.colors = color;
                }
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private readonly ColorCollection colors;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection.NodeControlColorCollection.ExpandableControlColorCollection expandable;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection.NodeControlColorCollection.ColorPickerColorCollection colorPicker;
        }

        /// <summary>
        /// Summary collection.
        /// </summary>
        public class SummaryColorCollection
        {
            /// <summary>
            /// Gets or sets the summaries area background color.
            /// </summary>
            /// <value>The instance of <see cref="ColorGradient"/> class.</value>
            [Description("Gets or sets the summaries area background color.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
            [TypeConverter(typeof(ExpandableObjectConverter))]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public ColorGradient SummariesBackground
            {
                get
                {
                    // Reads from the owning collection's current storage, which Clear replaces.
                    return this.colors.Gradients.Lookup(eColorGradient.SummariesBkgnd, true, false);
                }
                set
                {
                    this.colors.Gradients.AssignGradient(eColorGradient.SummariesBkgnd, value, true);
                }
            }

            /// <summary>
            /// Presence is checked first, so only a stored gradient is asked whether it is empty.
            /// </summary>
            private bool ShouldSerializeSummariesBackground()
            {
                return this.colors.Gradients.ContainsGradient(eColorGradient.SummariesBkgnd) && !this.SummariesBackground.IsEmpty;
            }

            /// <summary>
            /// Gets or sets one summary item background color.
            /// </summary>
            /// <value>The instance of <see cref="ColorGradient"/> class.</value>
            [Description("Gets or sets one summary item background color.")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
            [TypeConverter(typeof(ExpandableObjectConverter))]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public ColorGradient SummaryItemBackground
            {
                get
                {
                    return this.colors.Gradients.Lookup(eColorGradient.SummaryItemBkgnd, true, false);
                }
                set
                {
                    this.colors.Gradients.AssignGradient(eColorGradient.SummaryItemBkgnd, value, true);
                }
            }

            private bool ShouldSerializeSummaryItemBackground()
            {
                return this.colors.Gradients.ContainsGradient(eColorGradient.SummaryItemBkgnd) && !this.SummaryItemBackground.IsEmpty;
            }

            /// <summary>
            /// Keeps the owning collection so its current gradient storage is always used.
            /// </summary>
            internal SummaryColorCollection(ColorCollection color)
            {
                this.colors = color;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection colors;
        }

        /// <summary>
        /// Text color collection.
        /// </summary>
        public class TextColorCollection
        {
            /// <summary>
            /// Gets or sets the text color of an enabled, not selected and not focused object in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of an enabled, not selected and not focused object in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color Enabled
            {
                get
                {
                    // Persisted in XML as TextEnabled. Each state color of this class maps to an
                    // eColor member with the Text prefix, while the link colors keep their own
                    // names.
                    return this.colors.GetColor((int)eColor.TextEnabled);
                }
                set
                {
                    // Assigning the current value again raises nothing. A changed value raises
                    // ColorChanged with the TextEnabled id.
                    this.colors.SetColor((int)eColor.TextEnabled, value);
                }
            }

            private bool ShouldSerializeEnabled()
            {
                return !this.Enabled.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of an enabled, selected but not focused object in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of an enabled, selected but not focused object in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color EnabledSelected
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextEnabledSelected);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextEnabledSelected, value);
                }
            }

            private bool ShouldSerializeEnabledSelected()
            {
                return !this.EnabledSelected.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of an enabled, selected but not focused object in the enabled but not focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of an enabled, selected but not focused object in the enabled but not focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color EnabledSelectedInactive
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextEnabledSelectedInactive);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextEnabledSelectedInactive, value);
                }
            }

            private bool ShouldSerializeEnabledSelectedInactive()
            {
                return !this.EnabledSelectedInactive.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of an enabled, selected and focused object in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of an enabled, selected and focused object in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color EnabledFocused
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextEnabledFocused);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextEnabledFocused, value);
                }
            }

            private bool ShouldSerializeEnabledFocused()
            {
                return !this.EnabledFocused.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of an enabled, selected and focused object in the enabled but not focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of an enabled, selected and focused object in the enabled but not focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color EnabledFocusedInactive
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextEnabledFocusedInactive);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextEnabledFocusedInactive, value);
                }
            }

            private bool ShouldSerializeEnabledFocusedInactive()
            {
                return !this.EnabledFocusedInactive.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of an enabled, not selected and not focused object, that's under the mouse cursor in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of an enabled, not selected and not focused object, that's under the mouse cursor in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color EnabledHot
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextEnabledHot);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextEnabledHot, value);
                }
            }

            private bool ShouldSerializeEnabledHot()
            {
                return !this.EnabledHot.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of an enabled, not selected and not focused object, that's under the mouse cursor in the enabled but not focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of an enabled, not selected and not focused object, that's under the mouse cursor in the enabled but not focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color EnabledHotInactive
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextEnabledHotInactive);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextEnabledHotInactive, value);
                }
            }

            private bool ShouldSerializeEnabledHotInactive()
            {
                return !this.EnabledHotInactive.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of a disabled, not selected and not focused object in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of a disabled, not selected and not focused object in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color Disabled
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextDisabled);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextDisabled, value);
                }
            }

            private bool ShouldSerializeDisabled()
            {
                return !this.Disabled.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of a disabled, selected but not focused object in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of a disabled, selected but not focused object in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color DisabledSelected
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextDisabledSelected);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextDisabledSelected, value);
                }
            }

            private bool ShouldSerializeDisabledSelected()
            {
                return !this.DisabledSelected.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of a disabled, selected and focused object in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of a disabled, selected and focused object in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color DisabledFocused
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextDisabledFocused);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextDisabledFocused, value);
                }
            }

            private bool ShouldSerializeDisabledFocused()
            {
                return !this.DisabledFocused.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the text color of a disabled, not selected and not focused object, that's under the mouse cursor in the enabled and focused treeview.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the text color of a disabled, not selected and not focused object, that's under the mouse cursor in the enabled and focused treeview.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color DisabledHot
            {
                get
                {
                    return this.colors.GetColor((int)eColor.TextDisabledHot);
                }
                set
                {
                    this.colors.SetColor((int)eColor.TextDisabledHot, value);
                }
            }

            private bool ShouldSerializeDisabledHot()
            {
                return !this.DisabledHot.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the HTML link foreground color.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the HTML link foreground color.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color LinkForeColor
            {
                get
                {
                    // Persisted in XML under LinkForeColor.
                    return this.colors.GetColor((int)eColor.LinkForeColor);
                }
                set
                {
                    this.colors.SetColor((int)eColor.LinkForeColor, value);
                }
            }

            private bool ShouldSerializeLinkForeColor()
            {
                return !this.LinkForeColor.IsEmpty;
            }

            /// <summary>
            /// Gets or sets the foreground color of an HTML link under the mouse cursor.
            /// </summary>
            /// <value>The color value.</value>
            [Description("Gets or sets the foreground color of an HTML link under the mouse cursor.")]
            [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
            public Color LinkForeColorHot
            {
                get
                {
                    return this.colors.GetColor((int)eColor.LinkForeColorHot);
                }
                set
                {
                    this.colors.SetColor((int)eColor.LinkForeColorHot, value);
                }
            }

            private bool ShouldSerializeLinkForeColorHot()
            {
                return !this.LinkForeColorHot.IsEmpty;
            }

            /// <summary>
            /// Keeps the owning collection, not its array, so Clear and loading stay visible here.
            /// </summary>
            internal TextColorCollection(ColorCollection color)
            {
                this.colors = color;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ColorCollection colors;
        }
        /// <summary>
        /// ClearColors replaces this array rather than emptying it, so it cannot be readonly. The
        /// sub-collection fields below are set once in the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color[] colors;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ColorGradientStorage gradients;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TextColorCollection text;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly NodeColorCollection node;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BackgroundColorCollection background;
        /// <summary>
        /// Typed as the base class, while the constructor always stores a ColumnColorCollectionEx
        /// bound to this instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ColumnColorCollection column;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly AppearanceColorCollection appearance;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly NodeControlColorCollection nodeControl;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SummaryColorCollection summary;
    }
}
