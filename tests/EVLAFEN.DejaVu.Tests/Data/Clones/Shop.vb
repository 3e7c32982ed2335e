''' <summary>
''' Sales add one to a counter and purchases subtract one. Both log and print a formatted entry, and
''' once the log exceeds 100 entries it is cleared completely rather than trimmed.
''' </summary>
Public Class Shop
    Private _log As New List(Of String)
    Private _count As Integer

    Public Sub Sell(ByVal item As String, ByVal price As Integer)
        _count += 1
        Dim entry As String = "Sold " & item & " for " & price.ToString()
        _log.Add(entry)
        Console.WriteLine(entry)
        If _log.Count > 100 Then
            _log.Clear()
        End If
    End Sub

    Public Sub Buy(ByVal product As String, ByVal cost As Integer)
        _count -= 1
        Dim entry As String = "Bought " & product & " for " & cost.ToString()
        _log.Add(entry)
        Console.WriteLine(entry)
        If _log.Count > 100 Then
            _log.Clear()
        End If
    End Sub
End Class
