<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.MobilePages.B_ParCal.NGParCal" %>
