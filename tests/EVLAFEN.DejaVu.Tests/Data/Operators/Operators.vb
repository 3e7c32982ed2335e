''' <summary>
''' Overloads that return their argument unchanged. Main calls them with a Double quotient, an
''' omitted argument and a literal 0 passed as Kind.
''' </summary>
Enum Kind
    Round
End Enum

Module Operators
    Function F(x As Integer) As Integer
        Return x
    End Function

    Function F(x As Single) As Single
        Return x
    End Function

    Function G(a As Integer) As Integer
        Return a
    End Function

    Function G(a As Integer, Optional b As String = "") As String
        Return b
    End Function

    Function H(k As Kind) As Kind
        Return k
    End Function

    Sub Main()
        Dim half As Single = F(7 / 2)
        ' The empty slot makes G use its optional default for b.
        Dim text As String = G(1, )
        Dim round As Kind = H(0)
    End Sub
End Module
