''' <summary>
''' Shape contracts: IDrawable, an abstract Shape requiring Area, a ShapeChanged delegate, and Kind
''' with Round 0.
''' </summary>
Public Interface IDrawable
    Sub Draw()
End Interface

Public MustInherit Class Shape
    Public Name As String

    Public MustOverride Function Area() As Double
End Class

Public Delegate Sub ShapeChanged(ByVal shape As Shape)

Public Enum Kind
    Round
    Square = 4
End Enum
