namespace BravaFen.ConfigData
{
    using System.Collections.Generic;

    /// <summary>
    /// Internal names of the costumes offered on the costume page, and the one chosen.
    /// </summary>
    internal class GSCostumeConfig
    {
        private List<string> m_costumes = new List<string> { "Original", "RobotPuppet", "SwapSwap", "AngelDevil", "LinkCrow" };
        private List<string> m_lockedCostumes = new List<string> { "KickstarterLORVOZA" };
        private string m_selectedCostume = "Original";

        public List<string> Costumes
        {
            get { return m_costumes; }
            set { m_costumes = value; }
        }

        /// <summary>
        /// Offered only once a key has unlocked them.
        /// </summary>
        public List<string> LockedCostumes
        {
            get { return m_lockedCostumes; }
            set { m_lockedCostumes = value; }
        }

        public string SelectedCostume
        {
            get { return m_selectedCostume; }
            set { m_selectedCostume = value; }
        }
    }
}
