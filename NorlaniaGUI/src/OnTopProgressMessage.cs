using System;
using System.Threading;
using System.Windows.Forms;
using Norlania.Library;

namespace Norlania.GUI
{
  /// <summary>
  /// A UI element to show a progress message on top of the owner window.
  /// Specify an implementation of IProgressMessenger as the ProgressMessenger property.
  /// If IProgressMessenger is a Counter, it contains a progress messenger to observe the counting
  /// </summary>
  public class OnTopProgressMessage : IxmemexForm, IInformUser
  {
    private IProgressMessenger    _messenger         = null;
    private EventHandler          _onProgressMessageChanged = null;
    private EventHandler          _onProcessStarted  = null;
    private EventHandler          _onProcessFinished = null;

    private Label                 _labelMessage = new Label();
    private IWin32Window          _ownerWindow = null;
    private SynchronizationContext _uiContext  = null;
    private Thread                _uiThread    = null;

    // ==================================================================================================
    public OnTopProgressMessage() 
    { 
      // The creating thread owns the form; showing and closing are marshalled back to it.
      _uiContext          = SynchronizationContext.Current;
      _uiThread           = Thread.CurrentThread;
      ShowIcon            = false;
      ShowInTaskbar       = false;
      FormBorderStyle     = FormBorderStyle.None;
      TopMost             = true;
      // A borderless, topmost box 300 by 3×25 scaled, with a label inset by 5 on every side.
      this.Width          = _x300;
      this.Height         = 3*_y25;
      this.BackColor      = System.Drawing.SystemColors.Info;
      StartPosition       = FormStartPosition.CenterScreen;

      _labelMessage.AutoSize      = false;
      _labelMessage.Top           = _y5;
      _labelMessage.Left          = _x5;
      _labelMessage.Height        = ClientSize.Height - _y10;
      _labelMessage.Width         = ClientSize.Width  - _x10;
      _labelMessage.TextAlign     = System.Drawing.ContentAlignment.MiddleCenter;

      // The handlers are created once so the same delegate instances can be removed when the
      // messenger is replaced.
      _onProgressMessageChanged   = new EventHandler(OnProgressMessageChanged);
      _onProcessStarted           = new EventHandler(OnProcessStarted);
      _onProcessFinished          = new EventHandler(OnProcessFinished);
    }

    // ==================================================================================================
    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      this.Controls.Add(_labelMessage);
    }

    // ==================================================================================================
    // this property is set to an object that implements IProgressMessenger, such as
    // a Counter, or MessageAndCount
    public IProgressMessenger ProgressMessenger 
    { 
      get { return _messenger; }
      set 
      {
        // Detaches from the previous messenger first, so it can no longer show, update or close
        // this form.
        if(_messenger != null)
        {
          _messenger.ProgressMessageChanged -= _onProgressMessageChanged;
          _messenger.ProcessStarted         -= _onProcessStarted;
          _messenger.ProcessFinished        -= _onProcessFinished;
        }
        _messenger = value; 
        if(_messenger != null)
        {
          _messenger.ProgressMessageChanged += _onProgressMessageChanged;
          _messenger.ProcessStarted         += _onProcessStarted;
          _messenger.ProcessFinished        += _onProcessFinished;
        }
      }
    }

    // ==================================================================================================
    // this property, if set, is used to show the progress message over the specified window
    // otherwise, it is shown centered on the screen
    public IWin32Window OwnerWindow
    {
      get { return _ownerWindow; }
      set { _ownerWindow = value; }
    }

    // ==================================================================================================
    void OnProgressMessageChanged(object sender, EventArgs e)
    {
      if(_labelMessage.InvokeRequired)
      {
        _labelMessage.Invoke(new EventHandler(OnProgressMessageChanged), sender, e);
        return;
      }
      // Reads the text from the currently assigned messenger, not from the sender.
      _labelMessage.Text = _messenger.ProgressMessage;
      RefreshLabel();
    }

    // ==================================================================================================
    void OnProcessStarted(object sender, EventArgs e)
    {
      if(_uiContext != null && Thread.CurrentThread != _uiThread)
      {
        _uiContext.Send(delegate { OnProcessStarted(sender, e); }, null);
        return;
      }
      if(_ownerWindow == null)
      {
        // With no owner window the form appears centred on the screen. With an owner it is shown
        // as an owned window above that owner.
        base.Show();
      }
      else
      {
        base.Show(_ownerWindow);
      }
    }

    // ==================================================================================================
    void OnProcessFinished(object sender, EventArgs e)
    {
      if(_uiContext != null && Thread.CurrentThread != _uiThread)
      {
        _uiContext.Send(delegate { OnProcessFinished(sender, e); }, null);
        return;
      }
      // Closing a form shown with Show disposes it, so a new instance is needed for each process.
      Close();
    }
    // ==================================================================================================
    // in the event that something should use this control like a label, implement
    // the text property
    // ==================================================================================================
    public override string Text 
    {
      // Text maps to the label, not to the form caption.
      get { return _labelMessage.Text; }
      set { _labelMessage.Text = value; RefreshLabel();}
    }

    void RefreshLabel()
    {
      // Progress events may arrive on a worker thread, so the repaint is marshalled to the UI
      // thread. Invoke blocks the caller until it finishes.
      if(_labelMessage.InvokeRequired) 
      { 
        _labelMessage.Invoke(new MethodInvoker(RefreshLabel)); 
        return; 
      }
      // The label and form are repainted at once instead of waiting for a queued paint message.
      _labelMessage.Refresh(); 
      this.Invalidate(); 
      this.Update();
    }

    // IInformUser implementation
    void IInformUser.Show() { base.Show(); }
    void IInformUser.Hide() { Hide(); }
  }
}
