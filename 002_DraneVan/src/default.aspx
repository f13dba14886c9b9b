<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan._default" %>
