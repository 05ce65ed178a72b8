namespace calrivio
{
    /// <summary>
    /// The update engine's persistent settings by section (Login, Update, Last, ...), kept in
    /// update.ini in the work directory.
    /// </summary>
    public class UpdateIni : CIniStore<UpdateIni>
    {
        public UpdateIni() : base("update.ini")
        {
        }
    }
}
