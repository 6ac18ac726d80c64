<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ModelDescriptions>
    <ModelDescription id="4">TG-D4B Tank Monitor</ModelDescription>
    <ModelDescription id="100">Norroto D1 Opacity Monitor</ModelDescription>
    <ModelDescription id="101">Norroto D2 Opacity Monitor</ModelDescription>
    <ModelDescription id="102">Norroto D2 G2 Opacity Monitor</ModelDescription>
    <ModelDescription id="103">Norroto D3 Tank Monitor</ModelDescription>
    <ModelDescription id="104">Norroto DBDO Blowdown Controller</ModelDescription>
    <ModelDescription id="105">Norroto B Zone Controller</ModelDescription>
    <ModelDescription id="106">Norroto C Zone Controller</ModelDescription>
  </ModelDescriptions>
</Definitions>
