<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.C_CSJS.SOS_cal" %>
