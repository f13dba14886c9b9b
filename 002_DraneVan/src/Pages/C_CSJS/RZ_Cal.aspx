<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.C_CSJS.RZ_Cal" %>
