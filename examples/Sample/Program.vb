''' <summary>
''' Records one order and one refund, then prints the net total 25.
''' </summary>
Module Program
    Sub Main()
        Dim report As New Report()
        report.AddOrder("Ann", 30)
        report.AddRefund("Bob", 5)
        Console.WriteLine(report.Total())
    End Sub
End Module
