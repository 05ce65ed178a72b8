namespace calrivio.UpdateEngine
{
    /// <summary>
    /// One declared parameter of a command: its type, default value and whether the parsed
    /// command line named it.
    /// </summary>
    public class Parameter
    {
        public enum TYPE
        {
            T_BOOL,
            T_INT,
            T_STRING,
        }

        public TYPE m_Type;
        public bool m_IsOption;     // 可选
        public bool m_Selected;     // 命令行给出了该参数
        public string m_Desc;
        public string m_Detail;
        public string m_strValue;
        public int m_nValue;

        public Parameter(string def)
        {
            m_Type = TYPE.T_STRING;
            m_strValue = def;
        }

        public Parameter(int def)
        {
            m_Type = TYPE.T_INT;
            m_nValue = def;
        }
    }
}
