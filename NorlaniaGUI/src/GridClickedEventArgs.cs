/*
 * Immutable event data for a grid click: the clicked row index and the Guid of the data shown in
 * it.
 */
using System;


namespace Norlania.GUI
{
    public class GridClickedEventArgs : EventArgs
    {
        private readonly Guid _id;
        private readonly int _row;

        public GridClickedEventArgs(Guid id, int row)
        {
            _id = id;
            _row = row;
        }

        public int Row
        {
            get { return _row; }
        }

        public Guid DataId
        {
            get { return _id; }
        }
    }
}
