<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.C_CSJS.bzjx_cal" %>
