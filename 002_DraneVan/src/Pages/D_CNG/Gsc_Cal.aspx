<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.D_CNG.Gsc_Cal" %>
