<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.Z_System.QX_GL" %>
