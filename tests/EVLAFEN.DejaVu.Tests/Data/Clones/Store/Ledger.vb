''' <summary>
''' Prints the sold and bought counts, each under its heading, followed by its doubled value and a
''' dashed separator.
''' </summary>
Module Ledger
    Sub Print(ByVal sold As Integer, ByVal bought As Integer)
        Console.WriteLine("Sold")
        Console.WriteLine(sold)
        Console.WriteLine(sold * 2)
        Console.WriteLine("-----")
        Console.WriteLine("Bought")
        Console.WriteLine(bought)
        Console.WriteLine(bought * 2)
        Console.WriteLine("-----")
    End Sub
End Module
