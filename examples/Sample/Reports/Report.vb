' Keeps the last lines of a small order report.
Public Class Report
    ''' <summary>
    ''' Capped at ten entries: AddOrder and AddRefund each append first, then drop index 0 once the
    ''' count reaches eleven.
    ''' </summary>
    Private _lines As New List(Of String)
    Private _total As Integer

    Public Sub AddOrder(ByVal customer As String, ByVal amount As Integer)
        _total = _total + amount
        Dim line As String = "Order of " & customer & ": " & amount.ToString()
        _lines.Add(line)
        Console.WriteLine(line)
        If _lines.Count > 10 Then
            _lines.RemoveAt(0)
        End If
    End Sub

    Public Sub AddRefund(ByVal client As String, ByVal refund As Integer)
        ' There is no lower bound, so a refund larger than the total makes it negative, e.g. 0 - 5
        ' gives -5.
        _total = _total - refund
        Dim text As String = "Refund to " & client & ": " & refund.ToString()
        _lines.Add(text)
        Console.WriteLine(text) ' shown at once
        If _lines.Count > 10 Then
            _lines.RemoveAt(0)
        End If
    End Sub

    Public Function Total() As Integer
        Return _total
    End Function
End Class
