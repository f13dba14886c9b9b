<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.Z_System.JG_GL" %>
