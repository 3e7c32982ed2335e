' Half is Twice(value) integer-divided by 4, e.g. 7 gives 14 \ 4 = 3.
Partial Module Helpers
    Public Function Half(ByVal value As Integer) As Integer
        Return Twice(value) \ 4
    End Function
End Module

Partial Public Interface IHelper
    Sub Halt()
End Interface
