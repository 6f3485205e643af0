// Stand-in for CytaLin.Interfaces.ICytaLin (the maker's logging library, not available); the
// product's other logging name, AbLog's IAbLog, is this interface.
using System;
using System.Collections.Generic;
using AlbeLix.Models;
using CytaLin.Enumerations;

namespace CytaLin.Interfaces
{
    public interface ICytaLin
    {
        void Startup(AppInformation appInformation, CytaLinLevel level);
        void Shutdown();
        void Debug(string message);
        void Info(string message);
        void Error(string message);
        void Error(Exception exception);
        void Error(string message, Exception exception);
        List<string> FetchBufferedLogItems();
    }
}
