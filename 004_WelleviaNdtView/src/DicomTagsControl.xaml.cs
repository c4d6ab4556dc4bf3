/*
 * Shows the elements of a DICOM data set as a tree of display rows. Assigning DicomDataSet calls
 * CreateItems, which walks one level of elements, recurses into sequences and items, and returns
 * anonymous row objects that become the ListView's ItemsSource. Each row carries a formatted tag
 * number, the VR, the tag name from DicomTagTable, a value text, and flags for odd groups and
 * alternating group shading.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Leadtools.Dicom;
using Wellevia.Dicom;
using Wellevia.Windows.Controls;


namespace Wellevia.NdtView
{
    /// <summary>
    /// DicomTagsControl.xaml の相互作用ロジック
    /// </summary>
    public partial class DicomTagsControl : UserControl
    {
        public DicomTagsControl()
        {
            InitializeComponent();
        }

        // プロパティ
        private DicomDataSet m_DicomDataSet = null;
        public DicomDataSet DicomDataSet {
            get {
                return m_DicomDataSet;
            }
            set {
                m_DicomDataSet = value;
                // Rebuilds the whole row list on every assignment; null gives an empty list,
                // because CreateItems only walks a non-null set.
                ListView.ItemsSource = CreateItems(value, null);
            }
        }

        public double NumberColumnWidth {
            get {
                return NumberColumn.Width;
            }
            set {
                NumberColumn.Width = value;
            }
        }


        // メソッド
        static List<object> CreateItems(DicomDataSet set, DicomElement element) {
            // Walks the elements on the level that element belongs to and returns one row per
            // element except pixel data; rows for sequences and items get their children from a
            // recursive call on their first child.
            List<object> items = new List<object>();

            if (set != null) {
                long groupNumber = -1L;
                // Starts at -1 so the first group gets 0, and rises on each group change, so
                // BackGround alternates 0 and 1 from one group to the next within this level.
                int backGroundNumber = -1;
                for (element = set.GetFirstElement(element, true, true); element != null; element = set.GetNextElement(element, true, true)) {
                    // A nonzero UserTag takes precedence over the element's Tag for both the name
                    // lookup and the displayed number.
                    long value = (element.UserTag != 0L) ? element.UserTag : (long)element.Tag;
                    DicomTag tag = DicomTagTable.Instance.Find(value);
                    if (tag != null && tag.Code == (long)DicomTagType.PixelData) {
                        continue;
                    }

                    // Splits the 32-bit tag, e.g. 0x00100010 gives group 0x0010 and element
                    // 0x0010, shown as 0010:0010.
                    long element16 = value & 0xffff;
                    long group16 = (value >> 16) & 0xffff;
                    if (groupNumber != group16) {
                        groupNumber = group16;
                        backGroundNumber++;
                    }
                    string detail = "";
                    List<object> children = null;
                    if (element.VR == DicomVRType.SQ || element.Tag == DicomTagType.Item) {
                        DicomElement child = set.GetChildElement(element, true);
                        if (child != null) {
                            children = CreateItems(set, child);
                        }
                    }
                    else {
                        // Values under 150 bytes are converted to text; longer ones show only
                        // their size, e.g. Length 200 gives "... (200 bytes)". Sequences and items
                        // keep an empty detail.
                        detail = (element.Length < 150) ? set.GetConvertValue2(element) : String.Format("... ({0} bytes)", element.Length);
                    }

                    // An anonymous type, so its properties can only be read by name, as data
                    // binding does; IsOdd marks odd group numbers, which DICOM uses for private
                    // tags.
                    object item = new {
                        Number = String.Format("{0:x4}:{1:x4}", group16, element16),
                        VR = element.VR,
                        Element = (tag != null) ? tag.Name : null,
                        Detail = detail,
                        IsOdd = (group16 % 2 != 0),
                        BackGround = backGroundNumber % 2,
                        Children = children,
                    };
                    items.Add(item);
                }
            }

            return items;
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e) {
            // Moves keyboard focus to the list only when no element holds it.
            if (Keyboard.FocusedElement == null) {
                ListView.Focus();
            }
        }
    }
}
