namespace CaldaNix.Internal
{
    /// <summary>
    /// Process-wide store of the player: the language and, once logged in, the member number.
    /// </summary>
    internal class PlayerInfo
    {
        private static PlayerInfo instance = null;

        public static PlayerInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayerInfo();
                }

                return instance;
            }
        }

        public static long MemberNo { get; set; }

        /// <summary>
        /// "" until set, so the launch query leaves out the language.
        /// </summary>
        public string Language { get; set; } = "";
    }
}
