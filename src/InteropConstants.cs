namespace App.Printing
{
    /// <summary>Owner type named by decoder calls.</summary>
    internal class InteropConstants
    {
    }

    /// <summary>Owner type named by decoder calls.</summary>
    internal class NamedPrinterSettings
    {
    }
}
