''' <summary>
''' Four classes each pair two methods that write to the console in nearly the same order and differ
''' in one or two lines. Only Tally changes state: both of its methods add one to _n. Meter and
''' Gauge read their private _level but never assign it, so it keeps its default of 0.
''' </summary>
Public Class Lamp
    Public Sub ShowA(ByVal lit As Boolean)
        If Not lit Then
            Console.WriteLine("dark")
        End If
        Console.WriteLine("done")
    End Sub

    Public Sub ShowB(ByVal shining As Boolean)
        If Not shining Then
            Console.WriteLine("dark")
        End If
        Console.WriteLine("done")
    End Sub
End Class

Public Class Meter
    Private _level As Integer

    Public Sub Up(ByVal name As String)
        ' With _level at 0 this prints 0, and Down does the same.
        Console.WriteLine(-_level)
        Console.WriteLine(_level * 2)
        Console.WriteLine(name)
        Console.WriteLine("up")
    End Sub

    Public Sub Down(ByVal name As String)
        Console.WriteLine(-_level)
        Console.WriteLine(name.Length)
        Console.WriteLine(name)
        Console.WriteLine("up")
    End Sub
End Class

Public Class Gauge
    Private _level As Integer

    Public Sub Up(ByVal name As String)
        ' Twice(1) returns 2, so with _level at 0 copy is 2, which is printed last.
        Dim copy As Integer = _level + Twice(1)
        Console.WriteLine(_level * 2)
        Console.WriteLine(name)
        Console.WriteLine(copy)
    End Sub

    Public Sub Down(ByVal name As String)
        Dim copy As Integer = _level + Twice(1)
        Console.WriteLine(name.Length)
        Console.WriteLine(name)
        Console.WriteLine(copy)
    End Sub

    Function Twice(ByVal n As Integer) As Integer
        Return n * 2
    End Function
End Class

Public Class Tally
    Private _n As Integer

    Public Sub Up(ByVal name As String)
        ' Up and Down both increment _n, so calling each once leaves _n at 2.
        _n += 1
        Console.WriteLine(_n * 2)
        Console.WriteLine(name)
        Console.WriteLine("up")
    End Sub

    Public Sub Down(ByVal name As String)
        _n += 1
        Console.WriteLine(name.Length)
        Console.WriteLine(name)
        Console.WriteLine("up")
    End Sub
End Class
