Option Strict On

' Invoices and their lines.
Public Class Invoice
    Inherits Object
    Private _lines As New List(Of Decimal)
    Private ReadOnly _codes() As String = {"A", "B""C"}

    Public Sub New()
        MyBase.New()
    End Sub

    Public Function Total(ByVal rate As Decimal, Optional ByVal rounded As Boolean = True) As Decimal
        Dim sum As Decimal = 0D ' running total
        For Each amount As Decimal In _lines
            sum = sum + amount * (1 + rate)
        Next
        Dim label As String = "Total: " & _
            sum.ToString()
        If sum > 100 Then
            sum -= 1
        ElseIf sum < 0 Then
            sum = 0 : label = ""
        Else
            Console.WriteLine(label, rate)
        End If
        Select Case CInt(sum)
            Case 1, 2
                Return 1
            Case Is > 5
                Return CType(sum, Decimal)
            Case Else
                If rounded Then Return Math.Round(sum) Else Return sum
        End Select
        Try
            Throw New InvalidOperationException("x")
        Catch ex As Exception When ex.Message <> ""
            Return -1
        End Try
    End Function

    Public Property Count() As Integer
        Get
            Return _lines.Count
        End Get
        Set(ByVal value As Integer)
        End Set
    End Property
End Class

Public Module Printer
    Public Sub Print(ByVal invoice As Invoice)
        Dim i As Integer
        Do While i < invoice.Count
            i += 1
        Loop
        Console.WriteLine(invoice.Total(0.2D, rounded:=False))
    End Sub
End Module
