<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ReleaseName>NorrotoD3.1</ReleaseName>
  <Groups>
    <Group name="Settings">
      <Group name="General">
        <EditInfo item="spD3_UnitName"/>
        <EditInfo item="apD3_TankCapacity"/>
        <EditInfo item="apD3_DeliveryMinVol"/>
      </Group>
    </Group>
  </Groups>
</Definitions>
