<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.MobilePages.A_FlowCal.Orifice" %>
