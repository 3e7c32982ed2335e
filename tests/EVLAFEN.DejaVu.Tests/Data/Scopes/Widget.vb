''' <summary>
''' Widget keeps the subscribers of Changed in its own list and offers generic helpers that put one
''' item into a list or into a two-element array.
''' </summary>
Public Class Widget
    Private _handlers As New List(Of EventHandler)

    Public Custom Event Changed As EventHandler
        AddHandler(ByVal value As EventHandler)
            _handlers.Add(value)
        End AddHandler
        RemoveHandler(ByVal value As EventHandler)
            ' List.Remove drops only the first matching delegate, so a handler added twice stays
            ' subscribed once.
            _handlers.Remove(value)
        End RemoveHandler
        RaiseEvent(ByVal sender As Object, ByVal e As EventArgs)
        End RaiseEvent
    End Event

    Public Function Wrap(Of T)(ByVal item As T) As List(Of T)
        Dim items As New List(Of T)
        items.Add(item)
        Return items
    End Function

    Public Function Pair(Of T)(ByVal item As T) As T()
        Return New T() {item, item}
    End Function

    Public Sub Use()
        ' Type inference makes wrapped a List(Of Integer) and paired a String array holding "a"
        ' twice.
        Dim wrapped = Wrap(3)
        Dim paired = Pair("a")
        Dim types As Type() = {GetType(Missing.Thing(Of Integer)), GetType(List(Of NoSuchType)), GetType(Widget()())}
    End Sub
End Class
