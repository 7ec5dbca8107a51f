/*
 * Stacks link labels vertically inside the group box, each placed below the last, and grows the
 * box to fit the newest one. AddTask returns the link's slot index, which the indexer reads back;
 * once 50 links are held it adds nothing and returns -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norlania.GUI
{
  /// <summary>
  /// A box of tasks, each one a link
  /// </summary>
  public class NorlaniaTaskBox : NorlaniaGroupBox
  {
    protected readonly int _linkWidth;

    const int _maxLinks = 50;
    System.Windows.Forms.LinkLabel[] _links = new LinkLabel[_maxLinks];
    /// <summary>
    /// Top for the next link, starting 20 pixels down (scaled) and advancing by each link's height.
    /// </summary>
    int _topNewTask = 20;
    int _linkCount = 0;
    int _margin = 5;

    public NorlaniaTaskBox()
    {
      _topNewTask = this.DpiAwareY(_topNewTask);
      _margin = DpiAwareX(_margin);
      _linkWidth = DpiAwareX(180);
    }

    public int AddTask(string caption, EventHandler eventHandler)
    {
      LinkLabel newLabel = new LinkLabel();
      newLabel.Text = caption;
      newLabel.Click += eventHandler;
      newLabel.Width = _linkWidth;
      return AddTask(newLabel);
    }

    public int AddTask(LinkLabel linkLabel)
    {
      if(_linkCount >= _maxLinks) return -1;

      _links[_linkCount] = linkLabel;

      _links[_linkCount].Left   = _margin;
      _links[_linkCount].Top    = _topNewTask;
      _links[_linkCount].Height = DpiAwareY(17);
      // The minimum width is taken from the box width at the time the link is added, less both
      // margins.
      _links[_linkCount].MinimumSize = new System.Drawing.Size(this.Width-(2*_margin), DpiAwareY(17));
      // At 96 dpi the first link spans 20 to 37, so the box height becomes 40.
      this.Height = _links[_linkCount].Bottom+DpiAwareY(3);

      this.Controls.Add(_links[_linkCount]);

      _topNewTask += _links[_linkCount].Height;
      _linkCount++;
      return _linkCount-1;
    }

    public LinkLabel this[int task]
    {
      get
      {
        // Out-of-range indexes return null instead of throwing.
        if(task < 0 || task >= _linkCount) return null;
        return _links[task];
      }
    }
  }
}
