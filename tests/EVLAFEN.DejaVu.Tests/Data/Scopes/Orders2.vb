' Nested namespaces add a Decimal Total to Order and declare Customer.
Namespace Shop
    Namespace Orders
        Partial Public Class Order
            Public Total As Decimal
        End Class
    End Namespace

    Public Class Customer
    End Class
End Namespace
