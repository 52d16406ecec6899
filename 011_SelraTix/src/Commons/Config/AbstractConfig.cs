namespace SelraTix.Commons.Config
{
    /// <summary>
    /// Reads and writes a configuration kept in two sources: the user's copy, read when it
    /// exists and always the one written, and the application's copy, the default otherwise.
    /// </summary>
    public abstract class AbstractConfig<TRoot, TSource> where TRoot : IConfigRoot
    {
        private TSource _userSource;
        private readonly TSource _appSource;
        private readonly IConfigSerializer<TRoot, TSource> _serializer;

        protected AbstractConfig(TSource userSource, TSource appSource, IConfigSerializer<TRoot, TSource> serializer)
        {
            _userSource = userSource;
            _appSource = appSource;
            _serializer = serializer;
            Load();
        }

        public TRoot Config { get; private set; }

        public virtual void ReloadFromSource()
        {
            Load();
        }

        /// <summary>
        /// Makes source the user's source and reads from it (or from the application's source).
        /// </summary>
        public void ReloadFromSource(TSource source)
        {
            _userSource = source;
            ReloadFromSource();
        }

        public void Save()
        {
            _serializer.Save(Config, _userSource);
        }

        /// <summary>
        /// Makes source the user's source and writes to it.
        /// </summary>
        public void Save(TSource source)
        {
            _userSource = source;
            Save();
        }

        private void Load()
        {
            Config = _serializer.Load(_serializer.Exists(_userSource) ? _userSource : _appSource);
        }
    }

    public interface IConfigSerializer<TRoot, TSource>
    {
        bool Exists(TSource source);

        TRoot Load(TSource source);

        void Save(TRoot config, TSource source);
    }
}
