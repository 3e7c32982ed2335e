<Assembly: CLSCompliant(True)>
<Module: CLSCompliant(True)>

Public Delegate Function Combine(Of T, U)(ByVal first As Integer, ByVal second As Integer) As Integer

Public Class Panel
    Inherits ComponentModel.Component
#Region "Native"
    Declare Unicode Function GetTickCount Lib "kernel32" () As Integer
    Declare Ansi Sub Beep Lib "kernel32" (ByVal tone As Integer)
#End Region
    Public Event Changed As EventHandler
    Private _small As Short = 1
    Private _count As UShort ' count
    Private _big As ULong = 2

    Public Sub Clear(ByVal sender As Object, ByVal e As EventArgs) Handles Me.Changed, MyBase.Disposed, MyClass.Changed
        On Error Resume Next
        _count = 0
    End Sub
End Class
