/*
 * Settings for one column of the grid: pixel widths clamped at zero, text alignment, visibility,
 * an optional comparer, links to other columns by index, path shortening and a width mode. The
 * multi-value subclass splits a column into several named fields and derives short titles from the
 * field names. Apart from the clamping, the properties only store what they are given.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using Norlania.GUI;

namespace Norlania.GUI
{
    public class NorlaniaGridColumn
    {
        #region Fields

        protected int _width;
        protected int _maxWidth;
        protected int _minWidth;
        protected string _name;
        protected bool _alignLeft;
        protected IComparer _comparer;
        protected bool _visible;
        /// <summary>
        /// Both links start at -1, which is outside any valid column index.
        /// </summary>
        protected int _sortTogetherWith = -1;
        protected int _sortOn = -1;
        protected ColumnWidthType _widthType = ColumnWidthType.ExactWidth;
        protected bool _pathShortening;

        #endregion

        #region Nested Class Definitions

        public enum ColumnWidthType
        {
            ExactWidth,
            FitWidth,
            FillWidth
        }

        #endregion

        #region Construction / Destruction

        public NorlaniaGridColumn()
            : this("Column")
        {
        }

        public NorlaniaGridColumn(string name)
            : this(name, 200)
        {
        }

        /// <summary>
        /// A negative width is stored as 0, so (name, -5) gives Width 0. MinWidth and MaxWidth
        /// start at 0, and none of the three setters checks the widths against each other.
        /// </summary>
        public NorlaniaGridColumn(string name, int width)
        {
            _alignLeft = true;
            _visible = true;
            _width = Math.Max(width, 0);
            _name = name;
            _pathShortening = false;
        }

        #endregion

        public ColumnWidthType WidthType
        {
            get { return _widthType; }
            set { _widthType = value; }
        }

        public int Width
        {
            get { return _width; }
            set { _width = Math.Max(value, 0); }
        }

        public int MaxWidth
        {
            get { return _maxWidth; }
            set { _maxWidth = Math.Max(value, 0); }
        }

        public int MinWidth
        {
            get { return _minWidth; }
            set { _minWidth = Math.Max(value, 0); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool AlignLeft
        {
            get { return _alignLeft; }
            set { _alignLeft = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public IComparer Comparer
        {
            get { return _comparer; }
            set { _comparer = value; }
        }

        public int SortTogetherWith
        {
            get { return _sortTogetherWith; }
            set { _sortTogetherWith = value; }
        }

        public int SortOnColumn
        {
            get { return _sortOn; }
            set { _sortOn = value; }
        }

        public bool PathShortening
        {
            get { return _pathShortening; }
            set { _pathShortening = value; }
        }
    }

    public class NorlaniaGridMultiValueColumn : NorlaniaGridColumn
    {
        private string[] _fieldTitles;
        /// <summary>
        /// Number of leading characters GetShortTitle keeps from a field title.
        /// </summary>
        public int LengthShortTitle = 1;

        /// <summary>
        /// Chains to the parameterless base constructor, which sets the name "Column" and width
        /// 200; the name is then replaced by columnTitle.
        /// </summary>
        public NorlaniaGridMultiValueColumn(string columnTitle, params string[] fieldTitles)
        {
            _name = columnTitle;
            _fieldTitles = fieldTitles;
        }

        public int NumberOfFields
        {
            get { return _fieldTitles.Length; }
        }

        public string GetFullTitle(int index)
        {
            return _fieldTitles[index];
        }

        /// <summary>
        /// A title shorter than LengthShortTitle makes Substring throw. With the default of 1,
        /// "Weight" gives "W".
        /// </summary>
        public string GetShortTitle(int index)
        {
            return GetFullTitle(index).Substring(0, LengthShortTitle);
        }
    }
}
