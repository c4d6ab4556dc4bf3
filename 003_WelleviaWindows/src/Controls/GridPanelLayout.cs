/*
 * An immutable layout of rows by columns, which XAML can write as "rows, columns" through its type
 * converter. CellRects splits the unit square into normalised cell rectangles in row-major order.
 * Two layouts are equal when their row and column counts match, and ToString and Parse use the
 * same text form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Wellevia.Windows.Controls
{
    [TypeConverter(typeof(GridPanelLayoutConverter))]
    public class GridPanelLayout
    {
        public static readonly GridPanelLayout Default = new GridPanelLayout();

        public GridPanelLayout()
            : this(1, 1)
        {
        }

        public GridPanelLayout(int rows, int columns)
        {
            // Both counts must be at least 1, so Cells is positive and CellRects never divides by
            // zero.
            if (rows <= 0)
                throw new ArgumentException("Less or equal 0", "rows");
            if (columns <= 0)
                throw new ArgumentException("Less or equal 0", "columns");
            Rows = rows;
            Columns = columns;
            Cells = rows * columns;
        }

        public int Rows { get; private set; }

        public int Columns { get; private set; }

        public int Cells { get; private set; }

        public Rect[] CellRects
        {
            get
            {
                List<Rect> result = new List<Rect>(Cells);
                // For a layout with 2 rows and 3 columns, each cell is 1/3 wide and 1/2 high.
                Size size = new Size(1.0 / Columns, 1.0 / Rows);
                for (int i = 0; i < Rows; i++)
                    for (int j = 0; j < Columns; j++)
                        result.Add(new Rect(new Point((double)j / Columns, (double)i / Rows), size));
                return result.ToArray();
            }
        }

        public override bool Equals(object obj)
        {
            var op = obj as GridPanelLayout;
            return op != null && Rows == op.Rows && Columns == op.Columns;
        }

        public override int GetHashCode()
        {
            return Rows.GetHashCode() ^ Columns.GetHashCode();
        }

        public static bool operator ==(GridPanelLayout op1, GridPanelLayout op2)
        {
            // Object.Equals returns true when both sides are null and false when only one is null,
            // so these operators never throw on null.
            return Object.Equals(op1, op2);
        }

        public static bool operator !=(GridPanelLayout op1, GridPanelLayout op2)
        {
            return !Object.Equals(op1, op2);
        }

        public override string ToString()
        {
            return String.Format("{0}, {1}", Rows, Columns);
        }

        public static GridPanelLayout Parse(string src)
        {
            // For "2, 3", Remove gives "2" and Substring gives " 3", and Int32.Parse accepts the
            // leading space. Text with no comma returns the 1×1 Default, non-numeric parts throw
            // FormatException, and counts of zero or less throw ArgumentException.
            int index = src.IndexOf(',');
            if (index < 0)
                return Default;
            return new GridPanelLayout(Int32.Parse(src.Remove(index)), Int32.Parse(src.Substring(index + 1)));
        }
    }
}
