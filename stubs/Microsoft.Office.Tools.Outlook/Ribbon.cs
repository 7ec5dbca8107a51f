// Stand-in for the VSTO ribbon types (namespace Microsoft.Office.Tools.Ribbon; in the VSTO runtime
// they live in Microsoft.Office.Tools.Common) and office.dll's RibbonControlSize, written from IxmemexOutlookAddIn's
// ExplorerRibbon/MailReadRibbon and their Designer files. Outlook is a host that can't run here: these
// hold the ribbon's tabs, groups and buttons as plain objects, for a host window to show. The host
// sets a ribbon's Context (the Explorer or Inspector it belongs to), raises Load with PerformLoad
// and a button's Click with PerformClick, and reads the buttons' Label, Image and Enabled.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.Office.Core
{
	public enum RibbonControlSize
	{
		RibbonControlSizeRegular = 0,
		RibbonControlSizeLarge = 1
	}
}

namespace Microsoft.Office.Tools.Ribbon
{
	public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

	public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

	public class RibbonControlEventArgs : EventArgs
	{
		internal RibbonControlEventArgs(RibbonControl control)
		{
			Control = control;
		}

		public RibbonControl Control { get; }
	}

	public class RibbonUIEventArgs : EventArgs
	{
	}

	public enum RibbonControlIdType
	{
		Custom,
		Office
	}

	/// <summary>Names a built-in Office tab (Office, with its OfficeId) or one of the add-in's own.</summary>
	public class RibbonControlId
	{
		public RibbonControlIdType ControlIdType { get; set; }
		public string OfficeId { get; set; }
	}

	/// <summary>Makes the ribbon's parts, as Globals.Factory.GetRibbonFactory() hands it to a ribbon.</summary>
	public class RibbonFactory
	{
		public RibbonTab CreateRibbonTab()
		{
			return new RibbonTab();
		}

		public RibbonGroup CreateRibbonGroup()
		{
			return new RibbonGroup();
		}

		public RibbonButton CreateRibbonButton()
		{
			return new RibbonButton();
		}
	}

	/// <summary>A part of a ribbon. The layout calls only bracket the designer's settings.</summary>
	public abstract class RibbonComponent : Component
	{
		public string Name { get; set; }

		public void SuspendLayout()
		{
		}

		public void ResumeLayout(bool performLayout)
		{
		}

		public void PerformLayout()
		{
		}
	}

	public abstract class RibbonControl : RibbonComponent
	{
		public string Label { get; set; }
		public bool Enabled { get; set; } = true;
	}

	public class RibbonTab : RibbonControl
	{
		internal RibbonTab()
		{
		}

		public RibbonControlId ControlId { get; } = new RibbonControlId();
		public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
	}

	public class RibbonGroup : RibbonControl
	{
		internal RibbonGroup()
		{
		}

		public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
	}

	public class RibbonButton : RibbonControl
	{
		internal RibbonButton()
		{
		}

		public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
		public Image Image { get; set; }
		public bool ShowImage { get; set; }
		public string ScreenTip { get; set; }
		public string SuperTip { get; set; }

		public event RibbonControlEventHandler Click;

		/// <summary>The host's part: the user clicked the button. A disabled button does nothing.</summary>
		public void PerformClick()
		{
			if (Enabled)
			{
				Click?.Invoke(this, new RibbonControlEventArgs(this));
			}
		}
	}

	/// <summary>A ribbon that the add-in hands to its host.</summary>
	public interface IRibbonExtension
	{
		object Context { get; set; }
		string RibbonType { get; }
	}

	public class RibbonBase : RibbonComponent, IRibbonExtension
	{
		public RibbonBase(RibbonFactory factory)
		{
			Factory = factory;
		}

		public RibbonFactory Factory { get; }

		/// <summary>The window this ribbon belongs to: an Explorer or an Inspector.</summary>
		public object Context { get; set; }

		/// <summary>Which Outlook windows show the ribbon, e.g. "Microsoft.Outlook.Explorer" or
		/// "Microsoft.Outlook.Mail.Read".</summary>
		public string RibbonType { get; set; }

		public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();

		public event RibbonUIEventHandler Load;

		/// <summary>The host's part: the ribbon is shown for the first time.</summary>
		public void PerformLoad()
		{
			Load?.Invoke(this, new RibbonUIEventArgs());
		}
	}
}
