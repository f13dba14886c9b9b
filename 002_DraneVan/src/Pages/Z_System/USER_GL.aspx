<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.Z_System.USER_GL" %>
