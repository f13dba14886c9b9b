<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.C_CSJS.md_Cal" %>
