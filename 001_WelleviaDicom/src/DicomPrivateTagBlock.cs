using System;

using Leadtools;
using Leadtools.Dicom;

namespace Wellevia.Dicom {
    #region DicomPrivateTagBlock
    /// <summary>
    /// A private creator block. An odd group holds creator strings in elements 0x10 to 0xFF, and
    /// creator element xx reserves tags gggg,xx00 to gggg,xxFF. Offsets are added to that base.
    /// </summary>
    public class DicomPrivateTagBlock {
        private int? m_Base;

        public DicomPrivateTagBlock(DicomDataSet set, int group, string id) {
            if (group % 2 == 0) {
                throw new ArgumentException("Not private (even) group", "group");
            }
            switch (group) {
                case 0x0001:
                case 0x0003:
                case 0x0005:
                case 0x0007:
                    throw new ArgumentException("This private group is forbidden by DICOM standard", "group");
            }
            if (id == null) {
                throw new ArgumentNullException("id");
            }
            DicomDataSet = set;
            Group = group;
            Id = id;
            // The block is looked up immediately, but no creator is written until CreateElement
            // needs one.
            InitializeBase();
        }

        #region Properties
        public DicomDataSet DicomDataSet { get; private set; }

        public int Group { get; private set; }

        public string Id { get; private set; }
        #endregion

        #region Elements
        /// <summary>
        /// Offset is added without a range check, so only 0x00 to 0xFF stays inside this block.
        /// </summary>
        public DicomElement FindElement(int offset) {
            if (m_Base == null) return null;
            return DicomDataSetExtension.FindFirstElement(DicomDataSet, m_Base.Value + offset);
        }

        public DicomElement CreateElement(int offset, DicomVRType vr) {
            DicomElement element = FindElement(offset);
            if (element == null) {
                if (m_Base == null) {
                    // If all creator slots are taken, CreateBase leaves the base null and this
                    // method returns null.
                    CreateBase();
                }
                element = (m_Base != null) ? DicomDataSetExtension.InsertElement(DicomDataSet, m_Base.Value + offset, vr) : null;
            }
            return element;
        }
        #endregion

        #region Private methods
        private void InitializeBase() {
            int group16 = (Group << 16);
            // Free creator slots are passed over, so a creator placed after a gap is found too.
            for (int i = 0x10; i <= 0xFF; ++i) {
                DicomElement element = DicomDataSetExtension.FindFirstElement(DicomDataSet, group16 | i);
                if (element == null) {
                    continue;
                } else {
                    string value = DicomDataSetExtension.GetStringValue(DicomDataSet, element);
                    if (value != null) {
                        // Stored LO values may carry space padding, so it is trimmed before the
                        // identifier is compared.
                        value = value.TrimEnd(' ');
                        if (value == Id) {
                            // For example, group 0x0029 with the creator at 0x0029,0011 gives the
                            // base 0x00291100.
                            m_Base = group16 | (i << 8);
                            break;
                        }
                    }
                }
            }
        }

        private void CreateBase() {
            int group16 = (Group << 16);
            // Uses the first free slot. It assumes the identifier is not already present, as
            // InitializeBase found no match.
            for (int i = 0x10; i <= 0xFF; ++i) {
                DicomElement element = DicomDataSetExtension.FindFirstElement(DicomDataSet, group16 | i);
                if (element == null) {
                    element = DicomDataSetExtension.InsertElement(DicomDataSet, group16 | i, DicomVRType.LO);
                    DicomDataSetExtension.SetStringValue(DicomDataSet, element, Id);
                    m_Base = group16 | (i << 8);
                    break;
                }
            }
        }
        #endregion
    }
    #endregion
}
