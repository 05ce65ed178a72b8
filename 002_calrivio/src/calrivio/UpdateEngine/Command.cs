/*
 * Defines a command that parses a one-line command string against parameters that derived commands
 * declare, and offers helpers to read parsed values and start programs. Parameters sit in one
 * dictionary, under their name or under a generated "unnamedN" key for positional ones. Parse uses
 * GetNextSegment to split the string, marks each matched Parameter selected and stores its value.
 * Execute and the Get*Param and IsOptionOpen helpers then read those values. GetCommandFormat and
 * GetCommandDescDetail build help text from the same dictionary and cache it on first use.
 */
using System;
using System.Collections.Generic;

using calrivio.Common;

namespace calrivio.UpdateEngine
{
    public class Command : ICommand
    {
        /// <summary>
        /// Keyed by the declared name, or by "unnamed0", "unnamed1", … in declaration order for
        /// parameters declared without a name.
        /// </summary>
        private Dictionary<string, Parameter> m_Params;
        private string m_Name;
        /// <summary>
        /// Error text from Parse, Execute or RunProcess; it is protected so overriding Execute
        /// methods can set it too.
        /// </summary>
        protected string m_Output;
        /// <summary>
        /// Cached result of GetCommandFormat; once built it is not rebuilt.
        /// </summary>
        private string m_Format;
        private string m_Desc;
        /// <summary>
        /// Cached result of GetCommandDescDetail.
        /// </summary>
        private string m_Detail;
        /// <summary>
        /// Next index used when a parameter is declared without a name.
        /// </summary>
        private int m_nUnnamedParamNum;

        #region members
        public Command(string name, string desc)
        {
            m_Name = name;
            m_Desc = desc;
            m_nUnnamedParamNum = 0;

            m_Params = new Dictionary<string, Parameter>();
        }
        #endregion members

        #region ICommand interface
        public string GetCommandName()
        {
            return m_Name;
        }
        public string GetCommandFormat()
        {
            if (m_Format != null && m_Format.Length > 0)
            {
                return m_Format;
            }

            // Built once from the dictionary's enumeration order: optional parameters go in square
            // brackets and required ones in round brackets, e.g. "copy [-n count] (file) ".
            m_Format = m_Name;
            m_Format += " ";

            Parameter p;
            string key;
            foreach (KeyValuePair<string, Parameter> pair in m_Params)
            {
                p = pair.Value;
                key = pair.Key;

                m_Format += p.m_IsOption ? "[" : "(";
                // Keys starting with "unnamed" are positional, so only named parameters show a
                // "-key" prefix.
                if (key.IndexOf("unnamed") != 0)
                {
                    m_Format += "-";
                    m_Format += key;
                    m_Format += " ";
                }

                // A bool parameter is a bare flag, so it has no value description.
                if (p.m_Type != Parameter.TYPE.T_BOOL)
                {
                    m_Format += p.m_Desc;
                }
                m_Format += p.m_IsOption ? "] " : ") ";
            }

            return m_Format;
        }
        public string GetCommandDesc()
        {
            return m_Desc;
        }
        public string GetCommandDescDetail()
        {
            if (m_Detail != null && m_Detail.Length > 0)
            {
                return m_Detail;
            }

            // Description, a blank line, the format line, a blank line, then one
            // "-name(Optional|Must)" line per parameter with its detail text.
            m_Detail = m_Desc;
            m_Detail += "\r\n";
            m_Detail += "\r\n";
            m_Detail += GetCommandFormat();
            m_Detail += "\r\n";
            m_Detail += "\r\n";
            Parameter p;
            string key;
            foreach (KeyValuePair<string, Parameter> pair in m_Params)
            {
                p = pair.Value;
                key = pair.Key;

                m_Detail += "-";
                // Positional parameters are listed by their description, because their generated
                // key means nothing to a user.
                m_Detail += key.IndexOf("unnamed") == 0 ? p.m_Desc : key;
                m_Detail += p.m_IsOption ? "(Optional)" : "(Must)";
                m_Detail += "\t\t";
                m_Detail += p.m_Detail;
                m_Detail += "\r\n";
            }

            return m_Detail;
        }

        /// <summary>
        /// Trace for "copy -n 5 x", with int "n" and positional string unnamed0 declared: "copy"
        /// matches the name, "-n" selects n and waits for a value, "5" is stored in n, "x" selects
        /// unnamed0 and is stored in the same pass. Returns false with the reason in m_Output on
        /// any mismatch.
        /// </summary>
        public bool Parse(string cmd_str)
        {
            int begin_segment = 0, segment_len = 0;
            // The appended '\0' ends every scan, so GetNextSegment and crtcmd[0] always find a
            // character within range.
            string cmd = cmd_str + "\0";
            string crtcmd = cmd;
            Parameter need_value_param = null;	// if an un-optional-parameter has been declared, next string segment must be its value
            // Counts positional segments, so the k-th bare segment maps to key "unnamedk".
            int nUnnamedParamIndex = 0;

            while (GetNextSegment(crtcmd, ref begin_segment, ref segment_len))
            {
                // Only the first segment is read while crtcmd is still the whole string. Only its
                // first m_Name.Length characters are compared, case-sensitively.
                if (crtcmd == cmd)
                {
                    // this must be the command itself
                    if (string.Compare(crtcmd.Substring(begin_segment), 0, m_Name, 0, m_Name.Length) != 0)
                    {
                        return false;
                    }
                    crtcmd = crtcmd.Substring(begin_segment + segment_len);
                    continue;
                }

                if (need_value_param == null)
                { // Param expected
                    // A leading '-' names a parameter; anything else is the next positional value.
                    if (crtcmd[begin_segment] == '-')
                    {
                        if (segment_len <= 1)
                        {
                            m_Output = "Invalid parameter in ^";
                            m_Output += crtcmd.Substring(begin_segment);
                            return false;
                        }

                        // -subpram
                        string strTm = crtcmd.Substring(begin_segment + 1);
                        // Drops the '-' and keeps the rest of the segment, e.g. "-n" gives "n".
                        string subparam = new string(strTm.ToCharArray(), 0, segment_len - 1);

                        if (!m_Params.ContainsKey(subparam))
                        {
                            m_Output = "Invalid parameter in ^";
                            m_Output += crtcmd.Substring(begin_segment);
                            return false;
                        }

                        Parameter p = m_Params[subparam];
                        p.m_Selected = true;
                        // A bool flag takes no value, so being selected is its whole value and the
                        // loop goes on to the next segment.
                        if (p.m_Type != Parameter.TYPE.T_BOOL)
                        {
                            // not bool, reset the pointer to expect a value
                            need_value_param = p;

                            crtcmd = crtcmd.Substring(begin_segment + segment_len);
                            continue;
                        }
                    }
                    else
                    {
                        // param-value pair must be in name-value order
                        string subparam = string.Format("unnamed{0:D}", nUnnamedParamIndex++);

                        if (!m_Params.ContainsKey(subparam))
                        {
                            m_Output = "Invalid parameter in ^";
                            m_Output += crtcmd.Substring(begin_segment);
                            return false;
                        }
                        Parameter p = m_Params[subparam];
                        p.m_Selected = true;
                        if (p.m_Type == Parameter.TYPE.T_BOOL)
                        {
                            m_Output = "Invalid parameter in ^";
                            m_Output += crtcmd.Substring(begin_segment);
                            return false;
                        }

                        // A positional parameter's value is this same segment, so the value block
                        // below also runs in this pass.
                        need_value_param = p;
                    }
                }

                // Reached either by a named parameter from an earlier segment or by the positional
                // one just set.
                if (need_value_param != null)
                { // Value expected
                    // A value may not start with '-', so for example "-5" given as a value is
                    // rejected.
                    if (crtcmd[begin_segment] == '-')
                    {
                        m_Output = "Invalid parameter in ^";
                        m_Output += crtcmd.Substring(begin_segment);
                        return false;
                    }
                    string strTm = string.Empty;
                    if (need_value_param.m_Type == Parameter.TYPE.T_INT)
                    {
                        strTm = new string(crtcmd.ToCharArray(), begin_segment, segment_len);
                        // TryParse writes straight into the parameter, and on failure it leaves 0
                        // there.
                        if (!int.TryParse(strTm, out need_value_param.m_nValue))
                        {
                            m_Output = "Invalid parameter in ^";
                            m_Output += crtcmd.Substring(begin_segment);
                            return false;
                        }
                        need_value_param = null;
                    }
                    else if (need_value_param.m_Type == Parameter.TYPE.T_STRING)
                    {
                        need_value_param.m_strValue = string.Empty;
                        strTm = crtcmd.Substring(begin_segment);
                        // Takes segment_len characters, so the surrounding quotes of a quoted
                        // value are not part of it.
                        need_value_param.m_strValue = new string(strTm.ToCharArray(), 0, segment_len);
                        need_value_param = null;
                    }
                    else
                    {
                        m_Output = "Invalid parameter in ^";
                        m_Output += crtcmd;
                        m_Output += (begin_segment);

                        return false;
                    }
                }

                crtcmd = crtcmd.Substring(begin_segment + segment_len);
                // A quoted value ends before its closing quote, which is passed over here so
                // that it does not open a new quote.
                if (crtcmd[0] == '"')
                {
                    crtcmd = crtcmd.Substring(1);
                }
            }

            // a named parameter that still waits for its value
            if (need_value_param != null)
            {
                m_Output = "Parameter not enough!";
                return false;
            }

            // check required parameters
            foreach (KeyValuePair<string, Parameter> pair in m_Params)
            {
                // m_Selected is set as soon as a parameter is matched, before its value is
                // checked.
                if (!pair.Value.m_IsOption && !pair.Value.m_Selected)
                {
                    m_Output = "Parameter not enough!";
                    return false;
                }
            }

            return true;
        }
        public virtual bool Execute()
        {
            // Overrides replace this; the base version only reports that no action exists.
            m_Output = "Executed an unimplemented command!";
            return false;
        }

        /**
            * Get Execute Error Output Text
            * Note: only useful when return false from Execute()
            */
        public string GetError()
        {
            return m_Output;
        }

        public void Release()
        {
            // release command
            // Note: memory should be released by command factory....

            m_Params.Clear();

            return;
        }

        /// <summary>
        /// Returns null here; only an override can produce a copy.
        /// </summary>
        public virtual ICommand Clone()
        {
            return null;
        }

        #endregion ICommand interface
        #region cmd_helper
        /**
            * Declare a string-type parameter: Param parameter
            * Note: must be called in construct
            */
        protected bool DeclareStrParam(string key, string defval, bool bOption,
        string desc, string detail)
        {
            // A key that is empty or null gets the next "unnamedN" key, which is how positional
            // parameters line up with Parse's counter. A repeated key overwrites the earlier
            // declaration.
            Parameter p = new Parameter(defval);
            p.m_IsOption = bOption;
            p.m_Desc = desc;
            p.m_Detail = detail;

            string strKey = key;
            if (string.IsNullOrEmpty(key))
            {
                strKey = string.Format("unnamed{0:D}", m_nUnnamedParamNum++);
            }

            m_Params[strKey] = p;

            return true;
        }

        /**
        * Declare a int-type parameter, Param parameter
        * Note : must be called in construct
        */
        protected bool DeclareIntParam(string key, int defval, bool bOption,
            string desc, string detail)
        {
            Parameter p = new Parameter(defval);
            p.m_IsOption = bOption;
            p.m_Desc = desc;
            p.m_Detail = detail;

            string strKey = key;
            if (string.IsNullOrEmpty(key))
            {
                // Shares the same counter as DeclareStrParam, so positional indices follow
                // declaration order across both types.
                strKey = string.Format("unnamed{0:D}", m_nUnnamedParamNum++);
            }

            m_Params[strKey] = p;

            return true;
        }

        /// <summary>
        /// Returns false, leaving value unchanged, when the key is unknown or is not an int
        /// parameter.
        /// </summary>
        protected bool GetIntParam(string key, ref int value)
        {
            Parameter p = null;
            if (!m_Params.TryGetValue(key, out p))
            {
                return false;
            }

            if (p.m_Type != Parameter.TYPE.T_INT)
            {
                return false;
            }

            value = p.m_nValue;

            return true;
        }

        /// <summary>
        /// Returns false, leaving value unchanged, when the key is unknown or is not a string
        /// parameter.
        /// </summary>
        protected bool GetStrParam(string key, ref string value)
        {
            Parameter p = null;
            if (!m_Params.TryGetValue(key, out p))
            {
                return false;
            }
            if (p.m_Type != Parameter.TYPE.T_STRING)
            {
                return false;
            }

            value = p.m_strValue;

            return true;
        }

        /// <summary>
        /// True only for a declared bool flag that Parse matched.
        /// </summary>
        protected bool IsOptionOpen(string key)
        {
            Parameter p = null;
            if (!m_Params.TryGetValue(key, out p))
            {
                return false;
            }

            if (p.m_Type != Parameter.TYPE.T_BOOL)
            {
                return false;
            }

            return p.m_Selected;
        }

        /**
         * Parse input command: find out next command-string-segment, in order to tokenize the whole cmd str
         * @param cmd command string to examine
         * @param[out] begin_segment begin offset of current segment, -1 when no segment is found
         * @param[out] segment_len length of current segment, 0 if none found
         * @return true if current segement is valid, false for error
         */
        protected bool GetNextSegment(string cmd, ref int begin_segment, ref int segment_len)
        {
            begin_segment = -1;
            segment_len = 0;

            bool bIgnoreIndentation = false;			// whether to ignore ' ' and '\t'. Used in ["continuous segments"].
            int i = 0;

            // The scan stops at '\0', '\r' or '\n', so only the first line of a command string is
            // read.
            while (cmd[i] != '\0' && cmd[i] != '\r' && cmd[i] != '\n')
            {
                // Quote characters switch whitespace handling and are never counted, so for "\"a
                // b\" c" the segment is "a b", starting just after the quote.
                if (cmd[i] == '"')
                {
                    bIgnoreIndentation = !bIgnoreIndentation;
                }
                else if (bIgnoreIndentation || (cmd[i] != ' ' && cmd[i] != '\t'))
                {
                    if (segment_len == 0)
                    {
                        // meet with a valid ch
                        begin_segment = i;
                        segment_len = 1;
                    }
                    else
                    {
                        // valid ch
                        segment_len++;
                    }
                }
                else
                {
                    // Outside quotes, leading whitespace is skipped and the first whitespace after
                    // a segment ends it.
                    if (segment_len > 0)
                    {
                        // return a valid segment
                        break;
                    }
                }

                i++;
            }

            return segment_len > 0;
        }

        private bool GetTokenByName(object hToken, string lpName)
        {
            return true;
        }
        /// <summary>
        /// Starts a program and does not wait for it; false, with the reason in the output, when
        /// it can't be started.
        /// </summary>
        protected bool RunProcess(string szAppName, string szParams, string szCurDir)
        {
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(szAppName, szParams);
            // Without the shell, szAppName must name an executable that is started directly.
            info.UseShellExecute = false;
            if (!string.IsNullOrEmpty(szCurDir))
            {
                info.WorkingDirectory = szCurDir;
            }
            try
            {
                // Disposing only releases the Process handle; the started program keeps running.
                System.Diagnostics.Process.Start(info).Dispose();
            }
            catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is InvalidOperationException)
            {
                m_Output = e.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Starts the program of a "run" or "exec" command with its two optional parameters, the
        /// scheme's variables filled in.
        /// </summary>
        protected bool RunDeclaredProcess(string Path)
        {
            // A parameter that was not given keeps its empty default, since GetStrParam leaves the
            // ref value alone on failure.
            string Param = string.Empty;
            string Param1 = string.Empty;
            GetStrParam("unnamed1", ref Param);
            GetStrParam("unnamed2", ref Param1);
            FilloutPath(ref Path);
            FilloutPath(ref Param);
            FilloutPath(ref Param1);
            // The two parameters are joined with a space and trimmed, e.g. "a" and "" give "a".
            // The empty directory leaves the working directory unset.
            return RunProcess(Path, (Param + " " + Param1).Trim(), "");
        }
        protected void FilloutPath(ref string path)
        {
            // Variable substitution is done by the shared UpdateScheme instance.
            Singleton<UpdateScheme>.Instance.ReplaceVariables(ref path);
        }
        #endregion cmd_helper
    }
}
