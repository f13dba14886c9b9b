<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.D_CNG.GSC_GL" %>
