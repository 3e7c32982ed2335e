' Doubles an integer and declares Run for the partial IHelper interface.
Partial Module Helpers
    Public Function Twice(ByVal value As Integer) As Integer
        Return value * 2
    End Function
End Module

Partial Public Interface IHelper
    Sub Run()
End Interface
