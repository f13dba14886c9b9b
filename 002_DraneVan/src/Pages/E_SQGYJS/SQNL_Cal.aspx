<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.E_SQGYJS.SQNL_Cal" %>
