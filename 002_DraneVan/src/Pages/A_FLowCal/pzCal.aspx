<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.A_FLowCal.pzCal" %>
