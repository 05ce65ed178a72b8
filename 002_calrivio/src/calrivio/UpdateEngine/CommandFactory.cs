/*
 * Keeps one registry of command prototypes keyed by command name and creates working copies of
 * them from input lines. The static Instance property creates the factory on first use, and the
 * constructor registers Command_Help. CreateCommand looks up the first word of the line and
 * returns the prototype's Clone(). The finalizer calls Release on every registered prototype.
 */
using System;
using System.Collections.Generic;
using calrivio.Common;

namespace calrivio.UpdateEngine
{
    public class CommandFactory : ICommandFactory
    {
        #region members
        /// <summary>
        /// Keyed by GetCommandName(); registering a second command with the same name replaces the
        /// first.
        /// </summary>
        private Dictionary<string, ICommand> m_CommandList;
        protected static ICommandFactory instance;
        #endregion members

        #region property
        public static ICommandFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CommandFactory();
                }

                return instance;
            }
        }
        #endregion property

        #region construct_destruct
        public CommandFactory()
        {
            m_CommandList = new Dictionary<string, ICommand>();

            //Register all engine commands...
            RegisterCommand(new Command_Help());
        }

        /// <summary>
        /// Calls Release on each prototype, which clears its declared parameters.
        /// </summary>
        ~CommandFactory()
        {
            foreach (KeyValuePair<string, ICommand> pair in m_CommandList)
            {
                ICommand command = pair.Value;
                command.Release();
            }
        }
        #endregion construct_destruct

        #region ICommandFactory_members
        public void RegisterCommand(ICommand cmd)
        {
            m_CommandList[cmd.GetCommandName()] = cmd;
        }

        /// <summary>
        /// Takes the text before the first space as the command name, so "help -a" looks up "help".
        /// An unknown name gives null. A known name gives the prototype's Clone(), which is null
        /// for commands that do not override it.
        /// </summary>
        public ICommand CreateCommand(string cmd)
        {
            string cmdstr = cmd;

            string strCommand;
            int nSubPos = cmdstr.IndexOf(' ');
            if (nSubPos >= 0 && nSubPos < cmdstr.Length)
            {
                strCommand = cmdstr.Substring(0, nSubPos);
            }
            else
            {
                strCommand = cmdstr;
            }

            // create...
		    ICommand cmdtemp = null;

            if (! m_CommandList.TryGetValue(strCommand, out cmdtemp))
            {
                return null;
            }
            else
            {
                return cmdtemp.Clone();
            }
        }

        public Dictionary<string, ICommand> GetCommandList()
        {
            return m_CommandList;
        }
        #endregion ICommandFactory_members

        public static ICommandFactory GetCommandFactory()
        {
            return Instance;
        }
    }
}
