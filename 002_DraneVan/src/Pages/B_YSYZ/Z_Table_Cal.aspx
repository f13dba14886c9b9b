<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.B_YSYZ.Z_Table_Cal" %>
