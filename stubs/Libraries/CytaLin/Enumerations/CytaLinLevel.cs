// Stand-in for CytaLin.Enumerations.CytaLinLevel (the maker's logging library, not available).
namespace CytaLin.Enumerations
{
    public enum CytaLinLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR
    }
}
