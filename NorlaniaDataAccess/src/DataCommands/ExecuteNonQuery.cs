/*
 * Data command whose CommandText is the SQL last passed to SetCommand, and null before that.
 */
namespace Norlania.DataAccess.DataCommands
{
    class ExecuteNonQuery : DataCommand
    {
        private string _command;

        public override string CommandText
        {
            get { return _command; }
        }

        public void SetCommand(string sql)
        {
            _command = sql;
        }
    }
}
