<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.MobilePages.C_CNG.CNGV_TableCal" %>
