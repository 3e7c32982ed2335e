''' <summary>
''' A Shape with a radius. Area is pi times the radius squared, about 12.57 for radius 2, and Draw
''' prints the name "circle".
''' </summary>
Public Class Circle
    Inherits Shape
    Implements IDrawable

    Private _radius As Double

    Public Sub New(ByVal radius As Double)
        _radius = radius
        Name = "circle"
    End Sub

    Public Overrides Function Area() As Double
        Return Math.PI * _radius * _radius
    End Function

    Public Sub Draw() Implements IDrawable.Draw
        Console.WriteLine(Name)
    End Sub
End Class
