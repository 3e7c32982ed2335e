''' <summary>
''' Pick prints through three Select Case blocks and three Try blocks, and Tally writes short labels
''' and numbers around console beeps.
''' </summary>
Module Matching
    Sub Pick(ByVal x As Integer, ByVal y As Integer)
        Select Case x
            Case 1
                Console.WriteLine("one")
            Case Else
                Console.WriteLine("other")
        End Select
        ' There is no Case Else, so any y other than 1 prints nothing.
        Select Case y
            Case 1
                Console.WriteLine("one")
        End Select
        Select Case x
            Case 1
                Console.WriteLine("one")
        End Select
        ' Finally prints "done" whether or not the catch runs; the two later Try blocks have no
        ' Finally.
        Try
            Console.WriteLine("try")
        Catch ex As ArgumentException
            Console.WriteLine("failed")
        Finally
            Console.WriteLine("done")
        End Try
        Try
            Console.WriteLine("try")
        Catch ex As ArgumentException
            Console.WriteLine("failed")
        End Try
        ' Only an InvalidOperationException is caught here, so any other exception leaves Pick.
        Try
            Console.WriteLine("try")
        Catch ex As InvalidOperationException
            Console.WriteLine("failed")
        End Try
    End Sub
End Module

Module Tally
    Sub Head()
        Console.WriteLine("total")
        Console.Write(1)
        Console.WriteLine()
        Console.Beep()
    End Sub

    ''' <summary>
    ''' Beeps both before and after its output, while Head beeps only at the end.
    ''' </summary>
    Sub Tail()
        Console.Beep()
        Console.WriteLine("sum")
        Console.Write(2)
        Console.WriteLine()
        Console.Beep()
    End Sub
End Module
