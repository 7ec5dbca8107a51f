/*
 * Callers report each file with AddSuccess or AddError while saving and call ShowMessage at the
 * end, which reads only the two totals and the collected texts.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxmemexOutlookAddIn.SaveEmailGui
{
    /// <summary>
    /// Counts the files saved and collects the errors of those that failed, for one message after
    /// the whole save.
    /// </summary>
    class SuccessAndErrorCounter
    {
        private readonly List<string> _errors = new List<string>();

        public int SuccessCount { get; private set; }

        /// <summary>
        /// Each AddError call counts once, so identical messages are counted separately.
        /// </summary>
        public int ErrorCount => _errors.Count;

        public void AddSuccess()
        {
            SuccessCount++;
        }

        public void AddError(string message)
        {
            _errors.Add(message);
        }

        public void ShowMessage()
        {
            string message = Internationalization.I.P("Eén bestand opgeslagen.", "{0} bestanden opgeslagen.", SuccessCount);
            // The failure count, the list of messages and the warning icon appear only after at
            // least one error; otherwise the box holds the success line alone.
            if (ErrorCount > 0)
            {
                message += "\n\n" + Internationalization.I.P("Eén bestand kon niet worden opgeslagen:", "{0} bestanden konden niet worden opgeslagen:", ErrorCount)
                           + "\n" + string.Join("\n", _errors);
            }
            MessageBox.Show(message, "E-mail opslaan in dossiermap", MessageBoxButtons.OK,
                            ErrorCount > 0 ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }
    }
}
