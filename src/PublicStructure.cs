using System;

namespace App.Printing
{
    #region Enumerated types
    #endregion

    #region Delegate (callback functions)

    #endregion

    #region Structures

    #endregion
}
