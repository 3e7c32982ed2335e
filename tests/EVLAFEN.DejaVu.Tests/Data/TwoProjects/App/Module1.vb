''' <summary>
''' Builds a radius-2 circle, adds it to a shape list, and prints its area text and that text's
''' length.
''' </summary>
Module Module1
    Sub Main()
        Dim c As New Circle(2.0)
        Dim shapes As New Col.List(Of Shape)
        shapes.Add(c)
        Dim count As Integer = shapes.Count
        Dim text As String = "Area: " & c.Area()
        Console.WriteLine(text)
        Console.WriteLine(Len(text))
    End Sub
End Module
