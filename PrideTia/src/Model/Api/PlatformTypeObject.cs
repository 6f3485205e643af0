namespace PrideTia.Model.Api
{
    // Class to display platform type badge
    public class PlatformTypeObject
    {
        /// <summary>
        ///     Plattform Types
        /// </summary>
        public enum PlatformType
        {
            vevo, youtube, youtubeplaylist, none, 
        }

        public PlatformType platformType = PlatformType.none;

        // outer space badges are more difficult to display
        public bool isBigList = true; 

        public PlatformTypeObject() { }
        public PlatformTypeObject(PlatformType type, bool isBig)
        {
            platformType = type;
            isBigList = isBig;
        }
    }
}
