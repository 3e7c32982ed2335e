' Gives the partial Order class in Shop.Orders its integer Id field.
Namespace Shop.Orders
    Partial Public Class Order
        Public Id As Integer
    End Class
End Namespace
