<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.frmLoginMobile" %>
