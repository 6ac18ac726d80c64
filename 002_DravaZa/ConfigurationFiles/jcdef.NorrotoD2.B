<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ReleaseName>NorrotoD2.1</ReleaseName>
  <Groups>
    <Group name="Settings">
      <Group name="General">
        <EditInfo item="spD2_UnitName"/>
        <EditInfo item="apD2_CalIntervalHours"/>
        <EditInfo item="apD2_OpacityAlarmSP"/>
      </Group>
    </Group>
  </Groups>
</Definitions>
