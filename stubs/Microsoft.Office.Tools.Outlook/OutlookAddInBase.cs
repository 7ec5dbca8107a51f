// Stand-in for the VSTO runtime's Outlook add-in base (namespace Microsoft.Office.Tools.Outlook),
// for IxmemexOutlookAddIn's loader (ThisAddIn, Globals). Outlook is a host that can't run here: the host makes the
// add-in with a Factory and its Outlook Application, calls Start (Startup, then the ribbons from
// CreateRibbonObjects) and Stop (Shutdown).
using System;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Outlook
{
	/// <summary>What Globals.Factory hands to the add-in's parts.</summary>
	public class Factory
	{
		private readonly RibbonFactory _ribbonFactory = new RibbonFactory();

		public RibbonFactory GetRibbonFactory()
		{
			return _ribbonFactory;
		}
	}

	public abstract class OutlookAddInBase
	{
		private IRibbonExtension[] _ribbons;

		protected OutlookAddInBase(Factory factory, Microsoft.Office.Interop.Outlook.Application application)
		{
			Factory = factory;
			Application = application;
		}

		public Factory Factory { get; }
		public Microsoft.Office.Interop.Outlook.Application Application { get; }

		public event EventHandler Startup;
		public event EventHandler Shutdown;

		/// <summary>The add-in's ribbons; VSTO's generated code overrides this.</summary>
		protected virtual IRibbonExtension[] CreateRibbonObjects()
		{
			return new IRibbonExtension[0];
		}

		/// <summary>The host's part when Outlook loads the add-in: raises Startup and returns the
		/// ribbons to show.</summary>
		public IRibbonExtension[] Start()
		{
			Startup?.Invoke(this, EventArgs.Empty);
			if (_ribbons == null)
			{
				_ribbons = CreateRibbonObjects() ?? new IRibbonExtension[0];
			}
			return _ribbons;
		}

		/// <summary>The host's part when Outlook closes: raises Shutdown.</summary>
		public void Stop()
		{
			Shutdown?.Invoke(this, EventArgs.Empty);
		}
	}
}
